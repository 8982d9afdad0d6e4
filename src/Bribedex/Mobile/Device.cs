/*
 * Classifies a screen size into a named aspect ratio. The long edge is divided by the short edge,
 * so orientation does not matter. The result is checked against an ordered list of ratio bands,
 * and the first band's ratio is the fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bribedex.Mobile {

public abstract class Device {

    private static float width = 0;
    private static float height = 0;

    protected static List<AspectPair> aspectPairs = new List<AspectPair>() {
        new AspectPair(1.3333334f, 0.05f, 0.05f, AspectRatio._4x3),
        new AspectPair(1.775f, 0.075f, 0.075f, AspectRatio._16x9),
        new AspectPair(1.5f, 0.05f, 0.05f, AspectRatio._3x2),
        new AspectPair(1.6f, 0.05f, 0.05f, AspectRatio._16x10)
    };

    protected Device() {

    }

    /// <summary>
    /// Bands are tried in list order, so a value inside two bands takes the earlier one: 1.55 lies
    /// in both 1.5±0.05 and 1.6±0.05 and gives _3x2. A value in no band, such as 2.0, gives _4x3.
    /// </summary>
    protected static AspectRatio AspectRatioForRatio(float aspectRatio) {
        foreach (AspectPair pair in aspectPairs) {
            if (pair.Contains(aspectRatio)) {
                return pair.returnRatio;
            }
        }
        return aspectPairs[0].returnRatio;
    }

    public static AspectRatio RatioForSize(float width, float height) {
        float longEdge = Mathf.Max(width, height);
        float shortEdge = Mathf.Min(width, height);
        // Both 1920x1080 and 1080x1920 give 1.777..., which falls inside 1.7–1.85, so the result
        // is _16x9.
        float actualAspectRatio = longEdge / shortEdge;
        return AspectRatioForRatio(actualAspectRatio);
    }
}

public class AspectPair {
    public AspectRatio returnRatio;
    public float aspectRatio = 1.5f;
    public float upperThreshold = 1f;
    public float lowerThreshold = 1f;

    public AspectPair(float aspectRatio, float upperThreshold, float lowerThreshold, AspectRatio ratio) {
        this.aspectRatio = aspectRatio;
        this.upperThreshold = upperThreshold;
        this.lowerThreshold = lowerThreshold;
        this.returnRatio = ratio;
    }

    public bool Contains(float aspectRatio) {
        return (aspectRatio <= (this.aspectRatio + upperThreshold)) && (aspectRatio >= (this.aspectRatio - lowerThreshold));
    }
}
}
