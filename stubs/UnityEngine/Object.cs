// Stand-in for UnityEngine.Object, ScriptableObject and the inspector attributes: headless, for running the game's scripts on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;
        internal bool destroyQueued;
        private static int _nextId = 1;
        private readonly int _id = _nextId++;

        public string name { get { return _name; } set { _name = value ?? ""; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return _id; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !this); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t <= 0f) { Engine.QueueDestroy(obj); return; }
            Engine.After(t, () => { if (obj) Engine.QueueDestroy(obj); });
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) Engine.MoveToDontDestroy(go.transform.root.gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, position, rotation); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Only the constructor runs here; Unity's CreateInstance also sends Awake and OnEnable to
        /// the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    // Copies objects as Instantiate does: a GameObject hierarchy deep, with references inside it re-pointed to the copies.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Non-scene objects such as ScriptableObjects get a memberwise copy here, so their
                // lists and arrays stay shared with the original, while Unity's Instantiate gives
                // the copy its own serialized data.
                Object copy = original.ShallowCopy();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            Engine.Build(() =>
            {
                clone = CreateCopies(srcGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                clone.name = srcGo.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            });
            return map[original];
        }

        static GameObject CreateCopies(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveQuiet(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = go.AddComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform.Children())
            {
                GameObject childCopy = CreateCopies(child.gameObject, map);
                childCopy.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && Array.IndexOf(EngineBases, t) < 0; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerialized(f)) continue;
                    if (f.IsInitOnly) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
            if (src is Behaviour b) ((Behaviour)dst).SetEnabledQuiet(b.enabled);
        }

        // As Unity's serializer does for a new component: null strings, arrays, lists and serializable classes become empty ones.
        internal static void InitSerialized(object target, int depth = 0)
        {
            if (depth > 6) return;
            for (Type t = target.GetType(); t != null && Array.IndexOf(EngineBases, t) < 0 && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) return;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.IsInitOnly || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        InitSerialized(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return true;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 8) return value;
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// These attribute constructors drop their arguments, whereas Unity's HeaderAttribute,
    /// RangeAttribute and RequireComponent keep them in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string menuName; public int order; }
}
