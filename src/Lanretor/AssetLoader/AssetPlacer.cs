/*
 * Fills target objects with assets from bundles. Targets are grouped by bundle name, and each
 * bundle is requested through the shared loader. When a bundle reports loaded, its waiting targets
 * go to the overridable place hook, and an optional callback runs once all targets are placed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Lanretor.AssetLoader {

/// Used to place assets on an objects.
public class AssetPlacer : MonoBehaviour {
    public bool replaceOnAwake;
    public bool replaceOnStart;

    public List<AssetPlacerItem> targets;
    private Hashtable assetTable;

    private int count;
    private System.Action endEvent;

    void Awake() {
        assetTable = new Hashtable();
        if (replaceOnAwake) {
            ReplaceAssets();
        }
    }
	
	void Start(){
		if(replaceOnStart){
            ReplaceAssets();
		}
	}

    virtual protected void OnAssetPlacerPlace(string assetname, GameObject target) {

    }
	
	virtual protected void OnAssetPlacerClear(GameObject target) {
		
    }
	
	public void ClearAssets(){
		
        foreach (AssetPlacerItem item in targets) {
			OnAssetPlacerClear(item.target);
		}
	}

    /// <summary>
    /// count starts at the number of targets and drops once per placed item. With t1 and t2 in
    /// bundle a and t3 in b, loading a leaves 1, and loading b reaches 0 and runs endEvent. With no
    /// targets, nothing loads and endEvent never runs.
    /// </summary>
    public void ReplaceAssets(System.Action endEvent = null) {
        count = targets.Count;
        assetTable.Clear();
        this.endEvent = endEvent;
        foreach (AssetPlacerItem item in targets) {
            List<AssetPlacerItem> value;
            string assetbundle = item.assetBundleName;
            if (assetTable.ContainsKey(assetbundle)) {
                value = (List<AssetPlacerItem>)assetTable[assetbundle];
            } else {
                value = new List<AssetPlacerItem>();
                assetTable.Add(assetbundle, value);
            }

            value.Add(item);

            AssetLoader.Instance.LoadAssetBundle(item.assetBundleName, OnAssetBundleLoad);
        }
    }

    protected void OnAssetBundleLoad(string bundlename) {

        // The loader is called once per item, so one bundle can call back several times. After its
        // group has been placed and removed, a further callback finds no entry and does nothing.
        if (assetTable.Contains(bundlename)) {
            List<AssetPlacerItem> items = (List<AssetPlacerItem>) assetTable[bundlename];
			
            foreach (AssetPlacerItem item in items) {
               
                OnAssetPlacerPlace(item.assetName, item.target);
                count--;
            }

            items.Clear();
            assetTable.Remove(bundlename);

            if (count == 0 && endEvent != null) {
                endEvent();
            }
        }
    }
}


[System.Serializable]
public class AssetPlacerItem : BundleLocation {
    public string assetName;
    public GameObject target;
}

}
