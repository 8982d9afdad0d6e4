// Stand-in for UnityEngine.SceneManagement: scenes are built by code the host registers (Engine.RegisterScene), not read from scene files.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int handle { get { return data?.handle ?? 0; } }
        public int buildIndex { get { return -1; } }
        public bool IsValid() { return data != null; }
        public GameObject[] GetRootGameObjects() { return Engine.RootsOf(data).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { sceneLoaded?.Invoke(s, mode); }
        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }

        public static int sceneCount { get { return Engine.scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            Engine.activeScene = scene.data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.scenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.scenes.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.QueueLoad(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.QueueLoad(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.QueueLoad(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.QueueUnload(GetSceneByName(sceneName).data); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Engine.QueueUnload(scene.data); }
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            if (!s.isLoaded) return false;
            Engine.UnloadNow(s.data);
            return true;
        }
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) { if (!scene.isLoaded) return false; Engine.UnloadNow(scene.data); return true; }
    }
}
