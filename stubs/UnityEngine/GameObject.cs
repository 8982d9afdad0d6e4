// Stand-in for UnityEngine's GameObject, Component, Behaviour, Transform and RectTransform: headless, for running the game's scripts on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        internal Engine.SceneData sceneData;
        internal bool isAsset;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Register(this);
        }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            List<GameObject> all = transform.Descendants().Select(t => t.gameObject).ToList();
            var before = all.ToDictionary(g => g, g => g.activeInHierarchy);
            _activeSelf = value;
            foreach (GameObject g in all)
            {
                bool now = g.activeInHierarchy;
                if (now == before[g]) continue;
                foreach (Component c in g.components.ToList())
                    if (c is MonoBehaviour mb) { if (now) Engine.Activate(mb); else Engine.Deactivate(mb); }
            }
        }
        internal void SetActiveQuiet(bool value) { _activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                var rect = new RectTransform();
                rect.gameObject = this;
                rect.CopyLocal(transform);
                transform.ReplaceWith(rect);
                components[components.IndexOf(transform)] = rect;
                transform = rect;
                return rect;
            }
            // Required components are not added here: unlike Unity's AddComponent, a
            // RequireComponent attribute on the type has no effect.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Cloner.InitSerialized(c);
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            foreach (Transform t in transform.Descendants())
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }
        /// <summary>
        /// This stub also returns components found on inactive objects up the chain, while Unity's
        /// GetComponentInParent skips inactive objects unless includeInactive is set.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !c.Equals(null)) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Engine.Message(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    string first = path.Split('/')[0];
                    if (go.transform.parent == null && go.name == first)
                    {
                        Transform t = path == first ? go.transform : go.transform.Find(path.Substring(first.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public bool CompareTag(string tag) { return gameObject.tag == tag; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy) Engine.EnabledChanged(mb, value);
            }
        }
        internal void SetEnabledQuiet(bool value) { _enabled = value; }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal IEnumerable<Transform> Children() { return _children.ToList(); }
        internal IEnumerable<Transform> Descendants()
        {
            yield return this;
            foreach (Transform c in _children.ToList())
                foreach (Transform d in c.Descendants()) yield return d;
        }
        internal void CopyLocal(Transform src)
        {
            localPosition = src.localPosition; localRotation = src.localRotation; localScale = src.localScale;
            if (this is RectTransform r && src is RectTransform s) r.CopyRect(s);
        }
        internal void ReplaceWith(Transform other)
        {
            if (_parent != null) { int i = _parent._children.IndexOf(this); _parent._children[i] = other; other._parent = _parent; }
            foreach (Transform c in _children) { c._parent = other; other._children.Add(c); }
            _children.Clear();
        }
        internal void SetParentRaw(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }
        internal void Unlink()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            SetParentRaw(parent);
            if (parent != null) Engine.Reparented(gameObject, parent.gameObject);
            // Only world position and rotation are restored; Unity also adjusts localScale so that
            // the world scale stays the same, which this stub does not.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
            // The z value is dropped here, whereas Unity's anchoredPosition3D setter also writes
            // it to localPosition.z.
            set { anchoredPosition = new Vector2(value.x, value.y); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        internal void CopyRect(RectTransform s)
        {
            anchoredPosition = s.anchoredPosition; sizeDelta = s.sizeDelta; anchorMin = s.anchorMin; anchorMax = s.anchorMax; pivot = s.pivot;
        }
    }
}
