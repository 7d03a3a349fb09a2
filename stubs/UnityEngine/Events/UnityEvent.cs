// Stands in for Unity's engine: written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        // What the editor saves with a prefab or scene; Instantiate copies it with the target remapped.
        [Serializable]
        internal sealed class PersistentCall
        {
            [SerializeField] public Object target;
            [SerializeField] public string method;
            [SerializeField] public string argument;
        }

        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l == call);

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray())
            {
                // The method is found by name alone, taking the first method with that name
                // whatever its parameters, whereas Unity also matches the saved argument type.
                var method = call.target.GetType().GetMethods().First(m => m.Name == call.method);
                var parameters = method.GetParameters();
                method.Invoke(call.target, parameters.Length == 0 ? null
                    : new[] { Convert.ChangeType(call.argument, parameters[0].ParameterType) });
            }
            foreach (var call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // The editor's way of wiring a prefab's event to a method of an object.
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEvent ev, UnityAction call) => Add(ev, call, null);
        public static void AddStringPersistentListener(UnityEvent ev, UnityAction<string> call, string argument) => Add(ev, call, argument);
        public static void AddIntPersistentListener(UnityEvent ev, UnityAction<int> call, int argument) => Add(ev, call, argument.ToString());

        private static void Add(UnityEvent ev, System.Delegate call, string argument) =>
            ev.persistentCalls.Add(new UnityEvent.PersistentCall { target = (UnityEngine.Object)call.Target, method = call.Method.Name, argument = argument });
    }
}
