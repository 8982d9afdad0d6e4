/*
 * Assigns a Material looked up by name through the AssetLoader instance to the target's
 * ParticleSystemRenderer, and sets that material to null when cleared.
 */
using UnityEngine;

namespace Lanretor.AssetLoader {
public class ParticleAssetPlacer : AssetPlacer {
    protected override void OnAssetPlacerPlace(string assetname, GameObject target) {
        ParticleSystemRenderer renderer = target.GetComponent<ParticleSystemRenderer>();
        renderer.material = AssetLoader.Instance.ObjectForKey<Material>(assetname, typeof(Material));
    }
	
    protected override void OnAssetPlacerClear(GameObject target) {
        ParticleSystemRenderer renderer = target.GetComponent<ParticleSystemRenderer>();
        renderer.material = null;
    }
}
}
