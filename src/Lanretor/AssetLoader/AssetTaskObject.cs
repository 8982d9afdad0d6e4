using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Lanretor.AssetLoader {

public class AssetTaskList<T> where T : AssetTaskObject {
    private List<T> queue;
    private List<string> loadedBundlenames;
    private MonoBehaviour caller;
    private Coroutine routine;

    public AssetTaskList(MonoBehaviour caller) {
        this.caller = caller;
        queue = new List<T>();
        loadedBundlenames = new List<string>();
    }

    public void AddItem(T obj) {
        queue.Add(obj);
        if (routine == null) {
            routine = caller.StartCoroutine(LoadAsset());
        }
    }
	
	public Coroutine AddItemSync(T obj){
		queue.Add(obj);
		return caller.StartCoroutine(LoadAsset());
	}

    private IEnumerator LoadAsset() {
        while (queue.Count > 0) {
            AssetTaskObject firstObject = queue[0];
			
            string bundleName = firstObject.Bundlename;
            string bundleFullName = PathNameToBundle(bundleName);
            WWW download = new WWW(bundleFullName);
		
            yield return download;
            firstObject.bundle = download.assetBundle;
			
            if (firstObject.bundle != null) {
                loadedBundlenames.Add(bundleName);
                firstObject.DidFinishLoad();
			
                download.assetBundle.Unload(false);
            }
            download.Dispose();
            queue.RemoveAt(0);
            yield return null;
			
			Debug.Log("LOAD BUNDLE: " + bundleName);
        }
        routine = null;
        yield return null;
    }
	
	public string PathNameToBundle( string bundleName ) {
	#if UNITY_EDITOR
        return "file:///" + Application.streamingAssetsPath + "/" + bundleName + "." + AssetLoader.Suffix;
	#else
		return Application.streamingAssetsPath + "/" + bundleName + "." + AssetLoader.Suffix;
	#endif
	}
	
	public bool Contains(string bundleToLoad) {
		
		foreach (T obj in queue) {
			if (obj.Bundlename == bundleToLoad) {
				return true;
            }
        }

        return false;
    }

    public T ItemForKey(string bundleToLoad) {
        foreach (T obj in queue) {
            if (obj.Bundlename == bundleToLoad) {
                return obj;
            }
        }

        return null;
    }

    public bool IsLoaded(string bundleName) {
        return loadedBundlenames.Contains(bundleName);
    }

    public void Purge() {
        if (routine != null) {
            caller.StopCoroutine(routine);
        }
        routine = null;
        loadedBundlenames.Clear();
        queue.Clear();
    }
}

public class AssetTaskObject {

    public class LoadFileData {
        public string filename;
        public Action <UnityEngine.Object> DidLoadObject;
        public Type type;
    }

    public List<LoadFileData> files;

    private string bundlename;
    public AssetBundle bundle;
    private Type targetType;
    private Action <AssetTaskObject> DidLoad;
    private Action <string> DidLoadBundle;

    public AssetTaskObject(string bundlename, Action <AssetTaskObject> didLoad) {
        this.bundlename = bundlename;
        DidLoad += didLoad;
        files = new List<LoadFileData>();
    }
	
	public AssetTaskObject(string bundlename, Action <AssetTaskObject> didLoad, Action <string> didLoadBundle) {
        this.bundlename = bundlename;
        DidLoad += didLoad;
		DidLoadBundle += didLoadBundle;
        files = new List<LoadFileData>();
    }
	
	public AssetTaskObject(string bundlename) {
        this.bundlename = bundlename;
        files = new List<LoadFileData>();
    }
	
    private LoadFileData DataForFile(string fileToLoad) {
        foreach (LoadFileData file in files) {
            if (file.filename == fileToLoad) {
                return file;
            }
        }
        return null;
    }

    public void AddFile(string fileToLoad, Action <UnityEngine.Object> callback, Type targetType) {
        LoadFileData fileData = DataForFile(fileToLoad);
        if (fileData != null) {
            fileData.DidLoadObject += callback;
        } else {
            fileData = new LoadFileData();
            fileData.filename = fileToLoad;
            fileData.DidLoadObject += callback;
            fileData.type = targetType;
            files.Add(fileData);
        }

    }

    public string Bundlename {
        get {
            return bundlename;
        }
    }

    public Type TargetType {
        get {
            return targetType;
        }
    }
	
	public void AddDidLoadBundle (Action <string> callback) {
		DidLoadBundle += callback;
	}
	
	public void DidFinishBundleLoad () {
		if(DidLoadBundle != null) {
			DidLoadBundle(bundlename);
		}
    }

    public void DidFinishLoad() {
        if (DidLoad != null) {
            DidLoad(this);
        }
    }
}
}
