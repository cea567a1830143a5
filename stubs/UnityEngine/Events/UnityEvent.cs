// Stand-in for Unity's UnityEngine.Events UnityEvent family: persistent (serialized) calls and runtime listeners, invoked in that order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2,
    }

    // One call set up in the inspector: a target object and the name of a method on it.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;

        public void Invoke(object[] args)
        {
            // Only Off is checked here; Unity also skips RuntimeOnly calls outside play mode.
            if (callState == UnityEventCallState.Off || !target) return;
            MethodInfo[] methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName).ToArray();
            // Overloads are chosen by name and parameter count alone, with a parameterless one as
            // fallback; Unity stores the argument types and call mode with each persistent call.
            MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            method?.Invoke(target, method.GetParameters().Length == 0 ? null : args);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        private List<Delegate> calls = new List<Delegate>();

        public int GetPersistentEventCount() => persistentCalls.Count;

        public void SetPersistentListenerState(int index, UnityEventCallState state) => persistentCalls[index].callState = state;

        public void RemoveAllListeners() => calls.Clear();

        internal void AddPersistent(Delegate call)
        {
            if (!(call.Target is Object target)) throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
            persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }

        protected void AddCall(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            // Only the first matching listener is removed; Unity removes every runtime listener
            // with the same target and method.
            int i = calls.FindIndex(c => c.Equals(call));
            if (i >= 0) calls.RemoveAt(i);
        }

        protected Delegate[] Prepare(params object[] args)
        {
            foreach (PersistentCall p in persistentCalls.ToArray()) p.Invoke(args);
            return calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (Delegate call in Prepare()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Prepare(arg0)) ((UnityAction<T0>)call)(arg0);
        }
    }
}
