/*
 * Places a Sprite, fetched by name from the AssetLoader instance, onto the target's Image
 * component; clearing sets the sprite to null.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Lanretor.AssetLoader {

    public class ImageAssetPlacer : AssetPlacer {

        protected override void OnAssetPlacerPlace(string assetname, GameObject target) {
            Image image = target.GetComponent<Image>();
            image.sprite = AssetLoader.Instance.ObjectForKey<Sprite>(assetname, typeof(Sprite));
        }

        protected override void OnAssetPlacerClear(GameObject target) {
            Image image = target.GetComponent<Image>();
            image.sprite = null;
        }

    }

}
