// Stands in for the Unity engine's UnityEngine.Events (for running the game's scripts here):
// UnityAction and UnityEvent with real listener lists. Listeners added with AddListener are
// runtime ones, as in the engine: Instantiate does not copy them (it copies the scene-file ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();
        readonly List<Delegate> persistentCalls = new List<Delegate>();

        protected void Add(Delegate call) { calls.Add(call); }

        /// <summary>The host's part: a listener wired in the scene file. It runs before the
        /// runtime ones and RemoveAllListeners keeps it, as in the engine.</summary>
        protected void AddPersistent(Delegate call) { persistentCalls.Add(call); }

        // A copy, so that a listener may add or remove listeners while the event runs.
        protected Delegate[] Calls()
        {
            var all = new List<Delegate>(persistentCalls);
            all.AddRange(calls);
            return all.ToArray();
        }

        public void RemoveAllListeners() { calls.Clear(); }

        /// <summary>Instantiate's part: the scene-file listeners go with the copy, pointed at the
        /// copies of their targets inside the copied tree, as in the engine.</summary>
        internal void CopyPersistentTo(UnityEventBase copy, Func<object, object> mapTarget)
        {
            foreach (Delegate call in persistentCalls)
            {
                object target = call.Target is Object ? mapTarget(call.Target) : call.Target;
                copy.persistentCalls.Add(target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
