/*
 * Assigns a Material, fetched by name from the AssetLoader instance, to the target's Renderer;
 * clearing sets the renderer's material to null.
 */
using UnityEngine;

namespace Lanretor.AssetLoader {
public class MaterialAssetPlacer : AssetPlacer {

    protected override void OnAssetPlacerPlace(string assetname, GameObject target) {
        
        Renderer renderer = target.GetComponent<Renderer>();
        renderer.material = AssetLoader.Instance.ObjectForKey <Material>(assetname, typeof(Material));
    }

    protected override void OnAssetPlacerClear(GameObject target) {
        Renderer renderer = target.GetComponent<Renderer>();
        renderer.material = null;
    }
}
}
