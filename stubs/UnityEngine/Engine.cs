// Not a Unity type: the frame loop and world state of the engine stand-in, driven by the player program and the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<(Object obj, double time)> delayedDestroys = new List<(Object, double)>();
        internal static bool inStep, ordered;
        private static bool initialized, firstLoadPending = true, quitPending;
        private static double fixedTime;

        public static bool QuitRequested { get; private set; }
        public static event Action<string> OnLog;

        public static void SetBuildScenes(params string[] names)
        {
            SceneManager.SetBuild(names);
            Initialize();
        }

        public static void Step()
        {
            if (!initialized) Initialize();
            SynchronizationContext caller = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainThread);
            inStep = true;
            try
            {
                if (firstLoadPending)
                {
                    firstLoadPending = false;
                    SceneManager.RaiseFirstLoaded();
                }
                SceneManager.ProcessLoads();
                FlushStarts();
                // Fixed steps use FrameTime rather than a separate fixed timestep such as Unity's
                // Time.fixedDeltaTime. At timeScale 1 the accumulator reaches FrameTime, so one
                // FixedUpdate and physics step run and it drops back to 0. At timeScale 2 it
                // reaches twice FrameTime, so two run. At 0.5 it holds half of FrameTime after the
                // first frame, so nothing runs then, and one step runs on the next frame.
                for (fixedTime += FrameTime * Time.timeScale; fixedTime >= FrameTime - 1e-9; fixedTime -= FrameTime)
                {
                    Time.inFixedStep = true;
                    Send(m => m.FixedUpdate);
                    Physics2D.Step(FrameTime);
                    Time.inFixedStep = false;
                }
                FlushStarts();
                Send(m => m.Update);
                MainThread.Run();
                Coroutine.RunPhase(false);
                Send(m => m.LateUpdate);
                Coroutine.RunPhase(true);
                foreach ((Object obj, double time) in delayedDestroys)
                {
                    if (Time.timeD + 1e-5 >= time) destroyQueue.Add(obj);
                }
                delayedDestroys.RemoveAll(d => Time.timeD + 1e-5 >= d.time);
                for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
                destroyQueue.Clear();
                if (quitPending) SendQuit();
                Compact();
            }
            finally
            {
                Time.inFixedStep = false;
                inStep = false;
                SynchronizationContext.SetSynchronizationContext(caller);
            }
            Time.frameCount++;
            Time.timeD += FrameTime * Time.timeScale;
            // Time advances by the fixed FrameTime on each Step, not by wall-clock time as in
            // Unity, so unscaled and realtime waits depend on how many frames are stepped, not on
            // real seconds elapsed.
            Time.unscaledD += FrameTime;
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Step();
            return done();
        }

        public static void RunSeconds(float seconds)
        {
            double end = Time.timeD + seconds;
            int limit = (int)Math.Ceiling(seconds / FrameTime) * 100 + 100;
            for (int i = 0; i < limit && Time.timeD + 1e-6 < end; i++) Step();
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 5 && gameObjects.Any(g => !g.destroyed); pass++)
            {
                foreach (GameObject g in gameObjects.ToArray())
                {
                    if (!g.destroyed && g.tr.parentT == null) DestroyNow(g);
                }
            }
            foreach (GameObject g in gameObjects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            coroutines.Clear();
            pendingStarts.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            Physics2D.Reset();
            SceneManager.Reset();
            Time.timeD = Time.unscaledD = fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            QuitRequested = quitPending = false;
            PlayerPrefs.Reload();
            MainThread = new FrameContext();
            // The stand-ins' state as a new run of the program has it.
            InputSystem.InputSystem.Reset();
            Input.Reset();
            Lean.Localization.LeanLocalization.Reset();
            Screen.Reset();
            Cursor.Reset();
            Application.Reset();
            QualitySettings.Reset();
            initialized = false;
            Initialize();
        }

        // Where awaited work resumes: on the frame loop, after Update, as in Unity. Reset starts a new one, so work
        // that an earlier world awaited never resumes in the next.
        private static FrameContext MainThread = new FrameContext();

        private sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback call, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            internal void Run()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--) Guard(() => item.call(item.state));
            }
        }

        internal static void Emit(string line) => OnLog?.Invoke(line);

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider2D collider) colliders.Add(collider);
            else if (c is Rigidbody2D body) bodies.Add(body);
        }

        internal static List<T> FindAll<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in gameObjects)
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (g is T t) found.Add(t);
                found.AddRange(g.components.OfType<T>());
            }
            return found;
        }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            quitPending = true;
            if (!inStep) SendQuit();
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            if (delay > 0f) delayedDestroys.Add((obj, Time.timeD + delay));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    if (g.activeInHierarchy) g.Deactivate();
                    foreach (MonoBehaviour mb in g.GetComponentsInChildren<MonoBehaviour>(true))
                    {
                        mb.StopAllCoroutines();
                        if (mb.awoken && !mb.destroyed) mb.Call(mb.Msg.OnDestroy);
                    }
                    g.tr.parentT?.children.Remove(g.tr);
                    MarkDestroyed(g);
                    break;
                case Transform t:
                    Debug.LogError($"Can't destroy Transform component of '{t.name}'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        m.Sleep();
                        m.StopAllCoroutines();
                        if (m.awoken) m.Call(m.Msg.OnDestroy);
                    }
                    c.go?.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform child in g.tr.children) MarkDestroyed(child.go);
        }

        private static void Compact()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
        }

        private static MonoBehaviour[] Ordered(IEnumerable<MonoBehaviour> list) =>
            ordered ? list.OrderBy(b => b.Msg.order).ToArray() : list.ToArray();

        private static void FlushStarts()
        {
            for (int round = 0; round < 10 && pendingStarts.Count > 0; round++)
            {
                MonoBehaviour[] list = Ordered(pendingStarts);
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.destroyed || mb.started || !mb.enableNotified) continue;
                    // An object destroyed before its first frame (e.g. by its own Awake) never starts.
                    if (destroyQueue.Contains(mb) || destroyQueue.Contains(mb.gameObject)) continue;
                    mb.started = true;
                    mb.Call(mb.Msg.Start);
                }
            }
        }

        private static void Send(Func<MonoBehaviour.Messages, MethodInfo> message)
        {
            foreach (MonoBehaviour mb in Ordered(behaviours))
            {
                MethodInfo m = message(mb.Msg);
                if (m != null && mb.started && mb.enableNotified && !mb.destroyed) mb.Call(m);
            }
        }

        private static void SendQuit()
        {
            quitPending = false;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) mb.Call(mb.Msg.OnApplicationQuit);
            }
        }

        // Runs the game's [RuntimeInitializeOnLoadMethod] static methods, as Unity does when play starts.
        private static void Initialize()
        {
            if (initialized) return;
            initialized = true;
            firstLoadPending = true;
            try
            {
                Assembly.Load("Assembly-CSharp");
            }
            catch (Exception)
            {
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!initMethods.TryGetValue(assembly, out MethodInfo[] methods)) initMethods[assembly] = methods = InitMethods(assembly);
                // Every such method runs here before the first scene load is raised, whatever
                // RuntimeInitializeLoadType it names; Unity runs each at the stage its load type
                // selects.
                foreach (MethodInfo method in methods) Guard(() => method.Invoke(null, null));
            }
        }

        private static readonly Dictionary<Assembly, MethodInfo[]> initMethods = new Dictionary<Assembly, MethodInfo[]>();

        private static MethodInfo[] InitMethods(Assembly assembly)
        {
            if (!assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(Engine).Assembly.GetName().Name)) return Array.Empty<MethodInfo>();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && m.GetParameters().Length == 0).ToArray();
        }
    }
}
