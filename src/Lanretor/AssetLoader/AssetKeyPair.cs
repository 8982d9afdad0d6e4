/*
 * Pairs a key with an asset's name as a serializable value.
 */
namespace Lanretor.AssetLoader {

[System.Serializable]
public class AssetKeyPair {
    public string key;
    public string assetName;
}
}
