// Stand-in for Unity's UnityEngine.SceneManagement.Scene: a handle to a loaded (or once loaded) scene.
using System;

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

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }
}
