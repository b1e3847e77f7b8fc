// Stand-in for UnityEngine.Events: UnityEvent with its runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        // The listeners the prefab file wires (a target object and its public method), copied with the object by Instantiate
        internal readonly List<(Object target, string method)> Persistent = new List<(Object, string)>();
        protected void Each<T>(Action<T> call, params object[] args) where T : Delegate
        {
            foreach ((Object target, string method) in Persistent.ToArray())
            {
                if (!target) continue;
                System.Reflection.MethodInfo m = target.GetType().GetMethod(method);
                try { m?.Invoke(target, m.GetParameters().Length == args.Length ? args : new object[0]); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (Delegate d in listeners.ToArray())
            {
                try { call((T)d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// This stub's UnityEvent has only Invoke and no AddListener or RemoveListener, unlike
        /// Unity's UnityEvent, which has both, so only persistent listeners can fire here.
        /// </summary>
        public void Invoke() { Each<UnityAction>(a => a()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { Each<UnityAction<T0>>(a => a(arg0), arg0); }
    }
}
