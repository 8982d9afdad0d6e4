// Stand-in only: the engine's frame loop, which Unity itself runs. The host (the start program or a test) builds scenes,
// steps frames, runs spans of game time, sends pause and quit, and resets everything between tests through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Phase { Fixed, Update, EndOfFrame }

        internal sealed class SceneData
        {
            public string name;
            public int handle;
            public bool isLoaded = true;
        }

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }
        sealed class TimedAction { public float at; public Action action; }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<TimedAction> _timed = new List<TimedAction>();
        static readonly List<Action> _nextFrame = new List<Action>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        static readonly List<Action> _endOfFrame = new List<Action>();
        static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData dontDestroyScene;
        static SceneData _loadingScene;
        static int _buildDepth;
        static int _sceneHandles;
        static float _fixedAccumulator;

        /// <summary>Game time of one frame, in seconds before timeScale.</summary>
        public static float FrameTime = 0.02f;
        /// <summary>When true, an exception thrown by the game's code is rethrown to the host instead of only logged (tests).</summary>
        public static bool Strict;
        /// <summary>Every line logged through Debug, in order.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Exceptions the game's code threw (logged, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Raised by Reset so the other stand-ins can clear their state.</summary>
        public static event Action Resetting;
        /// <summary>When false, Debug lines are kept in Logs but not written to the console.</summary>
        public static bool Echo = true;

        static Engine() { Reset(); }

        /// <summary>Clears every object, scene, timer, input and stored value, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; } // a static reference to an object of the last run reads as null
            _objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _invokes.Clear(); _timed.Clear();
            _nextFrame.Clear(); _destroyQueue.Clear(); _pendingAwake.Clear(); _endOfFrame.Clear(); _sceneBuilders.Clear();
            scenes.Clear(); Logs.Clear(); Exceptions.Clear();
            _buildDepth = 0; _fixedAccumulator = 0f; _loadingScene = null;
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", handle = -1 };
            activeScene = NewScene("Untitled");
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            // A fixed seed gives every run the same random numbers, while Unity seeds its
            // generator differently on each start.
            Random.InitState(12345);
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            SceneManager.ClearEvents();
            Resetting?.Invoke();
        }

        /// <summary>Registers the code that builds a scene's objects; SceneManager.LoadScene(name) runs it.</summary>
        public static void RegisterScene(string name, Action build) { _sceneBuilders[name] = build; }

        /// <summary>Creates objects as a scene load does: Awake and OnEnable run after the whole block, once its fields are set.</summary>
        public static void Build(Action build)
        {
            _buildDepth++;
            try { build(); }
            finally
            {
                _buildDepth--;
                if (_buildDepth == 0) FlushAwake();
            }
        }
        public static T Build<T>(Func<T> build) { T result = default(T); Build(() => { result = build(); }); return result; }

        /// <summary>Makes a prefab: an asset GameObject that is never updated, only copied by Instantiate.</summary>
        public static GameObject Prefab(string name, Action<GameObject> setup = null)
        {
            GameObject go = null;
            Build(() =>
            {
                go = new GameObject(name);
                setup?.Invoke(go);
                MarkAsset(go);
            });
            return go;
        }
        /// <summary>Marks a GameObject made by the host as an asset (prefab).</summary>
        public static void MarkAsset(GameObject go)
        {
            foreach (Transform t in go.transform.Descendants())
            {
                t.gameObject.isAsset = true;
                _objects.Remove(t.gameObject);
                foreach (Component c in t.gameObject.components) if (c is MonoBehaviour mb) { _behaviours.Remove(mb); _pendingAwake.Remove(mb); }
            }
        }

        /// <summary>Runs one frame: next-frame callbacks, Start, FixedUpdate, Update, coroutines, invokes, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            // Each frame lasts exactly FrameTime here, where Unity's frame length follows the real
            // time that has passed.
            Time.Advance(FrameTime);
            Input.BeginFrame();
            foreach (Action a in Take(_nextFrame)) Guard(a);
            foreach (MonoBehaviour mb in _behaviours.ToList())
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; CallMessage(mb, "Start", null, true); }
            _fixedAccumulator += Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast("FixedUpdate");
                RunCoroutines(Phase.Fixed);
                Time.inFixed = false;
            }
            Broadcast("Update");
            RunCoroutines(Phase.Update);
            RunInvokes();
            foreach (TimedAction t in _timed.Where(t => Time.time >= t.at - 1e-5f).ToList()) { _timed.Remove(t); Guard(t.action); }
            Broadcast("LateUpdate");
            RunCoroutines(Phase.EndOfFrame);
            foreach (Action a in Take(_endOfFrame)) Guard(a);
            FlushDestroy();
            Input.EndFrame();
        }
        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        /// <summary>Runs frames until the given span of (unscaled) time has passed.</summary>
        public static void Run(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4))); }
        /// <summary>Runs frames until the condition holds or the span passes; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameTime);
            for (int i = 0; i < frames && !condition(); i++) Step();
            return condition();
        }
        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause on every active script.</summary>
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        /// <summary>The app quits: OnApplicationQuit on every active script.</summary>
        public static void Quit() { Broadcast("OnApplicationQuit"); }

        /// <summary>Runs an action at the start of the next frame (the outside services' callbacks use it).</summary>
        public static void NextFrame(Action action) { _nextFrame.Add(action); }
        /// <summary>Runs an action once the given game time has passed.</summary>
        public static void After(float seconds, Action action) { _timed.Add(new TimedAction { at = Time.time + seconds, action = action }); }

        static List<T> Take<T>(List<T> list) { var copy = list.ToList(); list.Clear(); return copy; }

        // ---- objects and lifecycle ----
        internal static void Register(GameObject go)
        {
            go.sceneData = _loadingScene ?? activeScene;
            _objects.Add(go);
        }
        internal static IEnumerable<GameObject> LiveObjects() { return _objects.Where(g => !g.destroyed && g.sceneData.isLoaded).ToList(); }

        internal static void Added(MonoBehaviour mb)
        {
            if (mb.gameObject.isAsset) return;
            _behaviours.Add(mb);
            if (_buildDepth > 0) { _pendingAwake.Add(mb); return; }
            if (mb.gameObject.activeInHierarchy) Awake(mb);
        }
        static void FlushAwake()
        {
            foreach (MonoBehaviour mb in Take(_pendingAwake))
                if (!mb.destroyed && !mb.gameObject.isAsset && !mb.awoken && mb.gameObject.activeInHierarchy) Awake(mb);
        }
        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            CallMessage(mb, "Awake", null, false);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable", null, false);
        }
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.gameObject.isAsset || mb.destroyed) return;
            if (_buildDepth > 0 && !mb.awoken) { if (!_pendingAwake.Contains(mb)) _pendingAwake.Add(mb); return; }
            if (!mb.awoken) Awake(mb);
            else if (mb.enabled) CallMessage(mb, "OnEnable", null, false);
        }
        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.destroyed) return;
            StopCoroutines(mb, c => true);
            if (mb.enabled) CallMessage(mb, "OnDisable", null, false);
        }
        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.awoken) { if (enabled && _buildDepth == 0) Awake(mb); return; }
            CallMessage(mb, enabled ? "OnEnable" : "OnDisable", null, false);
        }
        internal static void Reparented(GameObject child, GameObject parent)
        {
            if (parent.isAsset && !child.isAsset) MarkAsset(child);
            foreach (Transform t in child.transform.Descendants()) t.gameObject.sceneData = parent.sceneData;
        }
        internal static void MoveToDontDestroy(GameObject root)
        {
            foreach (Transform t in root.transform.Descendants()) t.gameObject.sceneData = dontDestroyScene;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            _destroyQueue.Add(obj);
        }
        static void FlushDestroy()
        {
            while (_destroyQueue.Count > 0)
                foreach (Object o in Take(_destroyQueue)) if (!o.destroyed) DestroyNow(o);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = go.transform.Descendants().Reverse().ToList();
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c, t.gameObject.activeInHierarchy);
                foreach (Transform t in all) { t.gameObject.destroyed = true; _objects.Remove(t.gameObject); }
                go.transform.Unlink();
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && active && mb.enabled) CallMessage(mb, "OnDisable", null, false);
                if (mb.awoken) CallMessage(mb, "OnDestroy", null, false);
                StopCoroutines(mb, x => true);
                CancelInvokes(mb, null);
                _behaviours.Remove(mb);
                _pendingAwake.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (_methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            if (m == null && argCount == 1) m = FindMethod(type, name, 0);
            _methods[key] = m;
            return m;
        }
        static bool CallMessage(MonoBehaviour mb, string name, object arg, bool coroutineAllowed)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return false;
            object result = null;
            try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            // Any message that returns an IEnumerator becomes a coroutine here, while Unity allows
            // that for Start but reports an error for Awake, Update and similar messages.
            if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
            return true;
        }
        internal static bool Message(MonoBehaviour mb, string name, object arg) { return CallMessage(mb, name, arg, true); }
        static void Broadcast(string name, object arg = null)
        {
            foreach (MonoBehaviour mb in _behaviours.ToList())
                if (!mb.destroyed && mb.awoken && mb.isActiveAndEnabled && (mb.started || name.StartsWith("OnApplication") || name == "OnLevelWasLoaded"))
                    CallMessage(mb, name, arg, name.StartsWith("OnApplication"));
        }
        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
            if (Strict) ExceptionDispatchInfo.Capture(e).Throw();
        }
        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            _coroutines.Add(c);
            c.Step();
            if (c.Done) _coroutines.Remove(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.Owner == (object)owner && match(c)).ToList()) { c.Stop(); _coroutines.Remove(c); }
        }
        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine c in _coroutines.ToList())
            {
                if (c.Done || c.Owner.destroyed) { _coroutines.Remove(c); continue; }
                if (!c.Ready(phase)) continue;
                c.Step();
                if (c.Done) _coroutines.Remove(c);
            }
        }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry i in _invokes.ToList())
            {
                if (i.owner.destroyed) { _invokes.Remove(i); continue; }
                if (Time.time < i.at - 1e-5f || !_invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else _invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.repeat <= 0f) CallMessage(i.owner, i.method, null, false);
            }
        }

        // ---- scenes ----
        static SceneData NewScene(string name)
        {
            var s = new SceneData { name = name, handle = ++_sceneHandles };
            scenes.Add(s);
            return s;
        }
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            if (!_sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            _endOfFrame.Add(() => { LoadNow(name, mode); op.Finish(); });
            return op;
        }
        internal static Scene LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in scenes.ToList()) UnloadNow(old);
            SceneData s = NewScene(name);
            if (mode == LoadSceneMode.Single) activeScene = s;
            SceneData previous = _loadingScene;
            _loadingScene = s;
            try { Build(_sceneBuilders[name]); }
            finally { _loadingScene = previous; }
            SceneManager.RaiseLoaded(new Scene(s), mode);
            if (mode == LoadSceneMode.Single) Broadcast("OnLevelWasLoaded", new Scene(s).buildIndex); // the legacy message, after a single load
            return new Scene(s);
        }
        internal static void UnloadNow(SceneData s)
        {
            foreach (GameObject go in _objects.Where(g => g.sceneData == s && g.transform.parent == null).ToList()) DestroyNow(go);
            s.isLoaded = false;
            scenes.Remove(s);
            // Unloading the last scene leaves a fresh empty scene active here, while Unity refuses
            // to unload the last loaded scene.
            if (activeScene == s) activeScene = scenes.FirstOrDefault() ?? NewScene("Untitled");
            SceneManager.RaiseUnloaded(new Scene(s));
        }
        internal static AsyncOperation QueueUnload(SceneData s)
        {
            var op = new AsyncOperation();
            if (s == null) return null;
            _endOfFrame.Add(() => { if (s.isLoaded) UnloadNow(s); op.Finish(); });
            return op;
        }
    }
}
