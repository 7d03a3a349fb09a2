// Stands in for Unity's engine: written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable CS0660, CS0661 // == compares liveness, Equals stays reference equality
namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // This marks any object, root or child, whereas Unity applies DontDestroyOnLoad only
            // to root objects and warns otherwise.
            if (go != null) go.keep = true;
        }

        public static T FindAnyObjectByType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();
    }

    /// <summary>Instantiate: a new object tree with the serialized fields copied, references into the tree remapped.</summary>
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        public static T Clone<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject or a Component can be cloned here, because any other Object, such
            // as a ScriptableObject, fails this cast, while Unity's Instantiate copies it.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root;
            Engine.holdDepth++;
            try
            {
                root = CloneTree(source, map, pairs);
                root.name = source.name + "(Clone)";
                var t = root.transform;
                if (parent == null)
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                }
                else
                    t.SetParent(parent, false);
                foreach (var (from, to) in pairs)
                {
                    if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
                    CopyFields(from, to, from.GetType(), map);
                }
            }
            finally { Engine.holdDepth--; }
            if (Engine.holdDepth == 0 && !root.prefab)
                Engine.Release(root.Tree(false).ToList());
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var clone = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = clone;
            var from = source.transform;
            var to = clone.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (var c in source.components.Skip(1))
            {
                var copy = clone.Attach(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in from.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParentQuiet(to);
            return clone;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true; // the engine's own math types
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(type))
                f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null stays null in the clone, whereas Unity's serialization gives null
                // strings, arrays, lists and fields of serializable classes an empty value
                // instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            // A boxed struct from GetValue is already a private copy; a class value gets a new instance.
            var result = type.IsValueType ? value
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is { } ctor
                    ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, type, map);
            return result;
        }
    }
}
