// Stand-in for the Unity engine (UnityEngine.Events): events with listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        // The listeners that the host's builders add stand in for the calls that a scene file wires.
        public int GetPersistentEventCount() { return listeners.Count; }
        public Object GetPersistentTarget(int index) { return listeners[index].Target as Object; }
        public string GetPersistentMethodName(int index) { return listeners[index].Method.Name; }

        /// <summary>A fresh event of the same type with the same listeners; one bound to a copied component is bound to its copy.</summary>
        internal object CopyFor(IDictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners)
            {
                copy.listeners.Add(d.Target != null && map.TryGetValue(d.Target, out var target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
            }

            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> l in listeners.ToArray()) l(arg0);
        }
    }
}
