// Stand-in for Unity's UnityEngine.MonoBehaviour: messages found by name (any access, base classes too) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableNotified, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();
        private Messages messages;

        internal Messages Msg => messages ??= Messages.For(GetType());

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            routines.Add(c);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }


        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray()) c.Stop();
        }

        public static void print(object message) => Debug.Log(message);

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call(Msg.Awake);
            }
            if (enabled && !enableNotified && !destroyed && go.activeInHierarchy)
            {
                enableNotified = true;
                Call(Msg.OnEnable);
                if (!started) Engine.pendingStarts.Add(this);
            }
        }

        internal void Sleep()
        {
            if (!enableNotified) return;
            enableNotified = false;
            Call(Msg.OnDisable);
        }

        internal void Call(MethodInfo method, object arg = null)
        {
            if (method == null) return;
            try
            {
                object result = method.Invoke(this, arg == null || method.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message that returns IEnumerator is started as a coroutine here, Awake and
                // Update included, while Unity runs only some messages, such as Start and the
                // trigger callbacks, as coroutines.
                if (result is IEnumerator routine && go.activeInHierarchy) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal sealed class Messages
        {
            private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
            public MethodInfo OnTriggerEnter2D, OnTriggerStay2D, OnTriggerExit2D;
            public int order;

            public static Messages For(Type type)
            {
                if (cache.TryGetValue(type, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Find(type, "Awake", null),
                    OnEnable = Find(type, "OnEnable", null),
                    Start = Find(type, "Start", null),
                    Update = Find(type, "Update", null),
                    FixedUpdate = Find(type, "FixedUpdate", null),
                    LateUpdate = Find(type, "LateUpdate", null),
                    OnDisable = Find(type, "OnDisable", null),
                    OnDestroy = Find(type, "OnDestroy", null),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", null),
                    OnTriggerEnter2D = Find(type, "OnTriggerEnter2D", typeof(Collider2D)),
                    OnTriggerStay2D = Find(type, "OnTriggerStay2D", typeof(Collider2D)),
                    OnTriggerExit2D = Find(type, "OnTriggerExit2D", typeof(Collider2D)),
                    order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
                };
                if (m.order != 0) Engine.ordered = true;
                return cache[type] = m;
            }

            private static MethodInfo Find(Type type, string name, Type argument)
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters) continue;
                        ParameterInfo[] p = m.GetParameters();
                        if (p.Length == 0 || (argument != null && p.Length == 1 && p[0].ParameterType.IsAssignableFrom(argument))) return m;
                    }
                }
                return null;
            }
        }
    }
}
