// Stands in for Unity's engine: written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal readonly bool prefab = Engine.makingPrefabs;
        internal bool held = !Engine.makingPrefabs && Engine.holdDepth > 0;
        internal bool keep;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(typeof(Transform));
            Engine.objects.Add(this);
        }

        /// <summary>Gets messages: not a prefab, not being built, not destroyed.</summary>
        internal bool Live => !prefab && !held && !destroyed;

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        internal Component Attach(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(r.type.IsInstanceOfType)) Attach(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b) Engine.behaviours.Add(b);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Attach(typeof(T));
            Engine.Refresh(this);
            return c;
        }

        /// <summary>This object and its descendants, parents first.</summary>
        internal IEnumerable<GameObject> Tree(bool activeOnly)
        {
            if (activeOnly && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var go in child.gameObject.Tree(activeOnly))
                    yield return go;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree(true).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour b) Engine.Refresh(b);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledSent, started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This only runs the constructor, while Unity's CreateInstance also calls Awake and
        /// OnEnable on the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new();
        internal double wakeAt;
        internal int startFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
