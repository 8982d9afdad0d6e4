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
        /// <summary>
        /// Always -1 in this stub, unlike Unity, which gives the scene's index in the build
        /// settings for scenes listed there.
        /// </summary>
        public int buildIndex { get { return -1; } }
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

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.scenes.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.QueueLoad(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.QueueUnload(GetSceneByName(sceneName).data); }
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            if (!s.isLoaded) return false;
            Engine.UnloadNow(s.data);
            return true;
        }
    }
}
