/*
 * Sets the CanvasScaler's reference width from a serialized table keyed by aspect ratio, on Awake
 * (also in the editor) or whenever Recalculate is called. The screen's short and long edges go to
 * Device.RatioForSize, that ratio is looked up in the list, and only the reference resolution's x
 * is replaced.
 */
using Bribedex.Mobile;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bribedex.UI {

[ExecuteInEditMode, RequireComponent (typeof (CanvasScaler))]
public class CanvasScalerFitter : MonoBehaviour {

    [SerializeField]
    private List<AspectScalePair> aspectValues = new List<AspectScalePair>() {
        new AspectScalePair (AspectRatio._16x9, 1136f),
        new AspectScalePair (AspectRatio._4x3, 1024f),
        new AspectScalePair (AspectRatio._3x2, 960f),
        new AspectScalePair (AspectRatio._16x10, 1136f)
    };

    void Awake() {
        Recalculate();
    }

    public void Recalculate() {
        // Taking long and short edges makes the result the same in portrait and landscape.
        float longEdge = Mathf.Max(Screen.width, Screen.height);
        float shortEdge = Mathf.Min(Screen.width, Screen.height);
        float actualAspectRatio = longEdge / shortEdge;
        AspectRatio standardAspect = Device.RatioForSize(shortEdge, longEdge);
        float width = WidthForAspectRatio(standardAspect);
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        Vector3 reference = scaler.referenceResolution;
        reference.x = width;
        scaler.referenceResolution = reference;
    }

    private float WidthForAspectRatio(AspectRatio aspectRatio) {
        foreach (AspectScalePair pair in aspectValues) {
            if (pair.ratio == aspectRatio) {
                return pair.value;
            }
        }
        // With no match the first entry wins, 1136 in the default list; an empty list throws here.
        return aspectValues[0].value;
    }

    [System.Serializable]
    private class AspectScalePair {

        public AspectRatio ratio;
        public float value;

        public AspectScalePair(AspectRatio ratio, float value) {
            this.ratio = ratio;
            this.value = value;
        }
    }

}
}
