/*
 * Loads named asset bundles through one shared loader and indexes every asset in them, first by
 * runtime type name and then by asset name. LoadAssetBundle answers at once for a loaded bundle,
 * attaches the callback to a queued task, or queues a new task. The task list downloads bundles
 * one at a time and calls DidLoadAssetBundle, which indexes the assets before firing the bundle
 * callbacks. The static suffix picked in Initialize is read when bundle paths are built, and Purge
 * resets both the task list and the index.
 */
using Lanretor.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.AssetLoader {

public class ManagedAssetCollection {

    private Hashtable assets;

    public ManagedAssetCollection() {
        assets = new Hashtable();
    }

    /// <summary>
    /// A missing key reads back null from the Hashtable, so the result is null. A stored asset that
    /// is not a T makes the cast throw.
    /// </summary>
    public T ObjectForKey <T>(string key) where T : UnityEngine.Object {
        ManagedAsset asset = (ManagedAsset) assets[key];
        if (asset != null) {
            return (T) asset.asset;
        }
        return null;
    }

    public void AddManagedAsset(string key, ManagedAsset asset) {
        assets[key] = asset;
    }

    public bool Contains(string key) {
        return assets.ContainsKey(key);
    }

    /// <summary>
    /// Unity's == treats destroyed objects as null, so this turns false once any indexed asset is
    /// destroyed. An empty collection gives true.
    /// </summary>
    public bool AllValid() {
        foreach (ManagedAsset asset in assets.Values) {
            if (asset.asset == null) {
                return false;
            }
        }
        return true;
    }
}

public class ManagedAsset {
    public string bundlename;
    public string name;
    public Object asset;
}

public class AssetLoader : MonoBehaviour {


    /// <summary>
    /// Static, so the task list can read it through Suffix. Whichever instance runs Initialize sets
    /// it.
    /// </summary>
    private static string suffix = string.Empty;

    public static AssetLoader Instance {
        get;
        private set;
    }

    [SerializeField] public string overrideSuffix;

    private Hashtable items;

    public bool isDone;
	
	private AssetTaskList<AssetTaskObject> bundleLoaderList;

    void Awake() {
        if (Instance != null) {
            Destroy(gameObject);
        } else {
            Initialize();
            Instance = this;
        }
    }

    public static string Suffix {
        get {
            return suffix;
        }
    }

    private void Initialize() {
        items = new Hashtable();
        isDone = false;
        // A non-empty override is used as given. Otherwise the larger screen side picks the
        // suffix: 2048x1536 gives @4x and 1280x720 gives @2x.
        if (overrideSuffix.Length > 0 || overrideSuffix.Trim() != string.Empty) {
            suffix = overrideSuffix;
        } else {
            //scales by the largest axis of device
            float size = Mathf.Max(Screen.width, Screen.height);
			
            suffix = size >= 1300.0f ? "@4x" : "@2x";
        }

        Debug.Log(" USING ASSET BUNDLE OF SIZE : " + suffix);
        bundleLoaderList = new AssetTaskList<AssetTaskObject>(this);
    }

    /// <summary>
    /// For a bundle that is already loaded, the callback runs synchronously before this returns.
    /// For a bundle still queued, the callback is added to its task, so each name is downloaded
    /// only once.
    /// </summary>
    public void LoadAssetBundle(string bundlename, System.Action <string> callback) {
        if (bundleLoaderList.IsLoaded(bundlename)) {
			callback(bundlename);
            return;
        }
		else if(bundleLoaderList.Contains(bundlename)) {
			
			AssetTaskObject aObject = bundleLoaderList.ItemForKey(bundlename);	
			//assume that bundle will load, so queue the callback;
			aObject.AddDidLoadBundle(callback);
			
			return;
		}
		
        AssetTaskObject obj = new AssetTaskObject (bundlename, DidLoadAssetBundle, callback);
        bundleLoaderList.AddItem(obj);
    }

    /// <summary>
    /// Keys come from obj.GetType(), the exact runtime type, so type must match it exactly, for
    /// example typeof(Texture2D) rather than a base type.
    /// </summary>
    public T ObjectForKey <T>(string name, System.Type type) where T : UnityEngine.Object {
        ManagedAssetCollection collection = (ManagedAssetCollection) items[type.ToString()];
        if (collection != null) {
            return collection.ObjectForKey<T>(name);
        }
        return null;
    }

    /// <summary>
    /// Runs from the task list while the bundle is still open; Unload(false) afterwards leaves
    /// these assets loaded. Two assets with the same type and name overwrite each other, and the
    /// later load wins.
    /// </summary>
    private void DidLoadAssetBundle(AssetTaskObject loadedObject) {
		
		string bundlename = loadedObject.Bundlename;
		AssetBundle bundle = loadedObject.bundle;

		//	Load assets
			Object [] result = bundle.LoadAllAssets();
			foreach (Object obj in result) {
				ManagedAsset asset = new ManagedAsset();
				asset.name = obj.name;
				asset.bundlename = bundlename;
				asset.asset = obj;
                System.Type type = obj.GetType();
                string key = type.ToString();
                ManagedAssetCollection collection = null;
                if (items[key] == null) {
                    items[key] = new ManagedAssetCollection();
                }
                collection = (ManagedAssetCollection) items[key];
                collection.AddManagedAsset(asset.name, asset);
			}
        
        // Callbacks fire only after indexing, so ObjectForKey already finds this bundle's assets
        // inside them.
        loadedObject.DidFinishBundleLoad();
    }
	
	public bool BundleIsLoaded(string bundleName) {
		return bundleLoaderList.IsLoaded(bundleName);
	}

    /// <summary>
    /// Clearing the loaded names and the queue makes later requests download again. The index is
    /// emptied before UnloadUnusedAssets so that it no longer references the assets.
    /// </summary>
    public IEnumerator Purge() {
        StopAllCoroutines();
		bundleLoaderList.Purge();
        items.Clear();
        Debug.Log("WILL PURGE ASSETS!");
        yield return Resources.UnloadUnusedAssets();
        Debug.Log("DID PURGE ASSETS!");
    }

    public virtual void OnApplicationQuit() {
        Instance = null;
    }

    public bool AllAssetsValid() {
        foreach (ManagedAssetCollection collection in items.Values) {
            if (!collection.AllValid()) {
                return false;
            }
        }
        return true;
    }
}

[System.Serializable]
public class BundleLocation {
    public string assetBundleName;

    public BundleLocation(string assetBundleName) {
        this.assetBundleName = assetBundleName;
    }

    public BundleLocation() {

    }
}

[System.Serializable]
public class AssetLocation : BundleLocation {
    public string assetName;

    public AssetLocation(string assetBundle, string assetName) : base(assetBundle) {
        this.assetName = assetName;
    }
}

[System.Serializable]
public class MultipleAssetLocation : BundleLocation {

    [SerializeField] private List<AssetKeyPair> assetNames;

    public MultipleAssetLocation(string assetBundle) : base(assetBundle) {
        assetNames = new List<AssetKeyPair>();
    }

    public void AddAsset(string key, string assetName) {
        AssetKeyPair pair;
        pair = new AssetKeyPair();
        pair.key = key;
        pair.assetName = assetName;
        assetNames.Add(pair);
    }

    /// <summary>
    /// A linear scan: with duplicate keys the first one added wins, and an unknown key gives null.
    /// </summary>
    public string AssetNameForKey(string key) {
        if (assetNames.Count > 0) {
            foreach (AssetKeyPair pair in assetNames) {
                if (pair.key == key) {
                    return pair.assetName;
                }
            }
        }
        return null;
    }

}
}
