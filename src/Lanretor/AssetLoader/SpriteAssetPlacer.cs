/*
 * Puts a Sprite, fetched by name from the AssetLoader instance, on the target's SpriteRenderer;
 * clearing sets the sprite to null.
 */
using UnityEngine;

namespace Lanretor.AssetLoader {
    public class SpriteAssetPlacer : AssetPlacer {

        protected override void OnAssetPlacerPlace(string assetname, GameObject target) {
            SpriteRenderer image = target.GetComponent<SpriteRenderer>();
            image.sprite = AssetLoader.Instance.ObjectForKey<Sprite>(assetname, typeof(Sprite));
        }

        protected override void OnAssetPlacerClear(GameObject target) {
            SpriteRenderer image = target.GetComponent<SpriteRenderer>();
            image.sprite = null;
        }

    }

}
