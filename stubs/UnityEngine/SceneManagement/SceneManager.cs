// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: the build's scene list; a load (done at the start of the
// next frame, like Unity) destroys the roots not kept by DontDestroyOnLoad, makes the new scene active, raises the events.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene only queues a build index, and ProcessLoads later drains that queue in order.
    /// GetActiveScene registers build entry 0 as the first scene when it is first called. Handles
    /// count up from 1, and 0 in the handle fields means none has been made yet.
    /// </summary>
    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public string name, path;
        }

        private static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<(int index, LoadSceneMode mode)> pending = new List<(int, LoadSceneMode)>();
        internal static readonly List<string> build = new List<string>();
        private static int nextHandle, activeHandle, firstHandle, ddolHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(ActiveHandle);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= build.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it is not in the build settings.");
                return;
            }
            pending.Add((sceneBuildIndex, mode));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = build.FindIndex(entry => entry == sceneName || Describe(entry).name == sceneName);
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            LoadScene(index, mode);
        }

        internal static SceneInfo Info(int handle) => scenes.TryGetValue(handle, out SceneInfo info) ? info : null;

        internal static int ActiveHandle
        {
            get
            {
                if (activeHandle == 0) activeHandle = firstHandle = Add(Describe(build.Count > 0 ? build[0] : null));
                return activeHandle;
            }
        }

        internal static int DontDestroyHandle
        {
            get
            {
                if (ddolHandle == 0) ddolHandle = Add(new SceneInfo { name = "DontDestroyOnLoad", path = "" });
                return ddolHandle;
            }
        }

        // An entry with a '/' is a scene path ("Assets/.../Name.unity"); otherwise it is a name under Assets/Scenes/.
        private static SceneInfo Describe(string entry)
        {
            if (entry == null) return new SceneInfo { name = "Untitled", path = "" };
            if (entry.Contains('/')) return new SceneInfo { name = Path.GetFileNameWithoutExtension(entry), path = entry };
            return new SceneInfo { name = entry, path = "Assets/Scenes/" + entry + ".unity" };
        }

        private static int Add(SceneInfo info)
        {
            scenes[++nextHandle] = info;
            return nextHandle;
        }

        internal static void SetBuild(string[] names)
        {
            build.Clear();
            build.AddRange(names);
            if (activeHandle == 0 || activeHandle == firstHandle) scenes[ActiveHandle] = Describe(build.Count > 0 ? build[0] : null);
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            activeHandle = firstHandle = ddolHandle = 0;
            sceneLoaded = null;
            activeSceneChanged = null;
        }

        internal static void RaiseFirstLoaded() => Raise(new Scene(ActiveHandle), LoadSceneMode.Single);

        internal static void ProcessLoads()
        {
            while (pending.Count > 0)
            {
                (int index, LoadSceneMode mode) = pending[0];
                pending.RemoveAt(0);
                Scene old = GetActiveScene();
                if (mode == LoadSceneMode.Single)
                {
                    // As in Unity, every object of the unloaded scene gets OnDisable before any gets OnDestroy.
                    GameObject[] roots = Engine.gameObjects.FindAll(g => !g.destroyed && g.tr.parentT == null && g.sceneHandle != ddolHandle).ToArray();
                    foreach (GameObject g in roots)
                    {
                        if (!g.destroyed && g.activeInHierarchy) g.Deactivate();
                    }
                    foreach (GameObject g in roots) Engine.DestroyNow(g);
                }
                // A load only registers a new handle and name here; no objects of the new scene
                // are created, whereas Unity builds the scene's objects before sceneLoaded fires.
                var loaded = new Scene(Add(Describe(build[index])));
                if (mode == LoadSceneMode.Single) activeHandle = loaded.handle;
                Raise(loaded, mode);
                if (mode == LoadSceneMode.Single && activeSceneChanged != null)
                {
                    foreach (Action<Scene, Scene> handler in activeSceneChanged.GetInvocationList()) Engine.Guard(() => handler(old, loaded));
                }
            }
        }

        private static void Raise(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList()) Engine.Guard(() => handler(scene, mode));
        }
    }
}
