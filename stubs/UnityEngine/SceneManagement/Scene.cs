// Stand-in for Unity's UnityEngine.SceneManagement.Scene: a handle to a loaded (or once loaded) scene.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name => SceneManager.Info(handle)?.name;
        public string path => SceneManager.Info(handle)?.path;
        public int buildIndex => SceneManager.Info(handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(handle)?.loaded ?? false;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.gameObjects.Where(g => !g.destroyed && g.tr.parentT == null && g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }
}
