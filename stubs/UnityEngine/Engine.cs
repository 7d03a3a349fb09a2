// Stands in for Unity's engine: the player loop, driven by the stand-in's player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly 0.05 seconds here; in Unity, frame time follows
        /// real time.
        /// </summary>
        public const float FrameTime = 0.05f;

        public static bool Running { get; private set; } = true;

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static bool makingPrefabs;
        internal static int holdDepth;

        static readonly List<(string name, Action make)> scenes = new();
        internal static int activeScene = -1;
        static int? pendingLoad;
        static readonly List<(AsyncOperation operation, int scene)> asyncLoads = new();
        static readonly List<(Object target, double due)> pendingDestroys = new();
        static readonly List<Coroutine> coroutines = new();
        static bool inFrame;
        static double now;
        static int frame;

        public static void AddScene(string name, Action makeObjects) => scenes.Add((name, makeObjects));

        public static void MakePrefabs(Action make)
        {
            makingPrefabs = true;
            try { make(); }
            finally { makingPrefabs = false; }
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                now += FrameTime;
                frame++;
                Input.NextFrame();
                var pass = behaviours.Where(b => b.go.Live).OrderBy(b => Info(b.GetType()).order).ToArray();
                foreach (var b in pass)
                    if (!b.started && b.enabledSent)
                    {
                        b.started = true;
                        Send(b, Message.Start);
                    }
                foreach (var b in pass)
                    if (b.started && b.enabledSent) Send(b, Message.Update);
                foreach (var c in coroutines.ToArray())
                    if (!c.done && c.startFrame != frame && now >= c.wakeAt - 1e-6) Step(c);
                coroutines.RemoveAll(c => c.done);
                foreach (var b in pass)
                    if (b.started && b.enabledSent) Send(b, Message.LateUpdate);
                for (var due = pendingDestroys.FindIndex(d => d.due <= now + 1e-6); due >= 0; due = pendingDestroys.FindIndex(d => d.due <= now + 1e-6))
                {
                    var target = pendingDestroys[due].target;
                    pendingDestroys.RemoveAt(due);
                    DestroyNow(target);
                }
                foreach (var (operation, scene) in asyncLoads.ToArray())
                {
                    // Progress runs 0.3, 0.6 and 0.9, then holds at 0.9, and activation can come
                    // on the fourth frame; in Unity the timing follows the real load.
                    operation.progress = Math.Min(0.9f, 0.3f * ++operation.frames);
                    if (operation.frames > 3 && operation.allowSceneActivation)
                    {
                        asyncLoads.Remove((operation, scene));
                        Load(scene);
                        operation.progress = 1f;
                        operation.isDone = true;
                    }
                }
                if (pendingLoad is int index)
                {
                    pendingLoad = null;
                    Load(index);
                }
            }
            finally { inFrame = false; }
        }

        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            scenes.Clear();
            asyncLoads.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            pendingLoad = null;
            activeScene = -1;
            makingPrefabs = false;
            holdDepth = 0;
            inFrame = false;
            now = 0;
            frame = 0;
            Input.Reset();
            Running = true;
        }

        // ---- scenes

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static string SceneName(int index) => index < 0 ? string.Empty : scenes[index].name;

        internal static void LoadScene(int index)
        {
            // Outside a frame the scene is built at once; Unity's SceneManager.LoadScene always
            // finishes in the next frame.
            if (inFrame) pendingLoad = index;
            else Load(index);
        }

        internal static AsyncOperation LoadSceneAsync(int index)
        {
            var operation = new AsyncOperation();
            asyncLoads.Add((operation, index));
            return operation;
        }

        static void Load(int index)
        {
            foreach (var go in objects.Where(o => !o.prefab && !o.keep && o.transform.parent == null).ToArray())
                DestroyNow(go);
            activeScene = index;
            holdDepth++;
            try { scenes[index].make(); }
            finally { holdDepth--; }
            var built = behaviours.Where(b => b.go.held).OrderBy(b => Info(b.GetType()).order).ToArray();
            foreach (var go in objects) go.held = false;
            foreach (var b in built) Refresh(b);
        }

        // ---- messages

        enum Message { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus, OnApplicationPause, OnApplicationQuit }

        sealed class TypeInfo
        {
            public MethodInfo[] messages;
            public int order;
        }

        static readonly Dictionary<Type, TypeInfo> infos = new();

        static TypeInfo Info(Type type)
        {
            if (infos.TryGetValue(type, out var info)) return info;
            info = new TypeInfo
            {
                order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0,
                messages = Enum.GetNames(typeof(Message)).Select(name =>
                {
                    var parameters = name is "OnApplicationFocus" or "OnApplicationPause" ? new[] { typeof(bool) } : Type.EmptyTypes;
                    for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                        if (t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null) is { } method)
                            return method;
                    return null;
                }).ToArray(),
            };
            return infos[type] = info;
        }

        static void Send(MonoBehaviour b, Message message, params object[] args) =>
            Info(b.GetType()).messages[(int)message]?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static void Refresh(GameObject go)
        {
            if (!go.Live) return;
            foreach (var b in go.Tree(false).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray()) Refresh(b);
        }

        /// <summary>Brings a behaviour's messages in line with its state: Awake, OnEnable or OnDisable as due.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            var go = b.go;
            if (b.destroyed || !go.Live) return;
            if (!go.activeInHierarchy) StopCoroutines(b);
            else if (!b.awoken)
            {
                b.awoken = true;
                Send(b, Message.Awake);
            }
            var on = go.activeInHierarchy && b.enabledFlag && !b.destroyed;
            if (on == b.enabledSent) return;
            b.enabledSent = on;
            Send(b, on ? Message.OnEnable : Message.OnDisable);
        }

        /// <summary>Runtime Instantiate: the new objects go live, messages at once.</summary>
        internal static void Release(List<GameObject> gos)
        {
            foreach (var go in gos) go.held = false;
            foreach (var b in gos.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray()) Refresh(b);
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.Where(go => !go.prefab && !go.destroyed && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        internal static void Quit()
        {
            // No OnDisable or OnDestroy follows here and the objects stay; Unity sends those
            // messages after OnApplicationQuit as it unloads.
            var live = behaviours.Where(b => b.go.Live && b.isActiveAndEnabled).ToArray();
            foreach (var b in live) Send(b, Message.OnApplicationFocus, false);
            foreach (var b in live) Send(b, Message.OnApplicationPause, true);
            foreach (var b in live) Send(b, Message.OnApplicationQuit);
            Running = false;
        }

        // ---- destroy

        internal static void Destroy(Object target, float delay)
        {
            if (target is null) return;
            if (!Application.isPlaying)
            {
                Debug.LogError("Destroy may not be called from edit mode: use DestroyImmediate");
                return;
            }
            if (!inFrame && delay <= 0f) DestroyNow(target);
            else pendingDestroys.Add((target, now + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            // A Transform is skipped silently here; Unity refuses to destroy one and logs an
            // error.
            if (target is Transform) return;
            var gos = target is GameObject root ? root.Tree(false).ToArray() : Array.Empty<GameObject>();
            var dying = target is GameObject ? gos.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray()
                : target is MonoBehaviour mb ? new[] { mb } : Array.Empty<MonoBehaviour>();
            foreach (var b in dying)
                if (b.enabledSent)
                {
                    b.enabledSent = false;
                    Send(b, Message.OnDisable);
                }
            foreach (var b in dying)
                if (b.awoken) Send(b, Message.OnDestroy);
            target.destroyed = true;
            foreach (var b in dying) StopCoroutines(b);
            if (target is Component component)
            {
                component.go.components.Remove(component);
                behaviours.Remove(component as MonoBehaviour);
                return;
            }
            foreach (var go in gos)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            if (target is GameObject dead)
            {
                dead.transform.SetParentQuiet(null);
                objects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, startFrame = frame };
            // An inactive owner gets a coroutine that never runs, with no message; Unity logs an
            // error instead.
            if (!owner.go.activeInHierarchy) return c;
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs inline, the outer one waiting for it.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                if (!top.MoveNext())
                {
                    c.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        c.wakeAt = now + wait.seconds;
                        return;
                    // Any other yielded value, such as an AsyncOperation or WaitForEndOfFrame,
                    // resumes on the next frame's coroutine pass; Unity waits for the operation to
                    // finish, or for the end of the current frame.
                    default:
                        c.wakeAt = now;
                        return;
                }
            }
            c.done = true;
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }
    }
}
