// Stand-in for Unity's UnityEngine.Shader: property ids and global values kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, float> GlobalFloats = new Dictionary<int, float>();

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out int id))
            {
                // Ids here count up from 1 in the order names are first asked for, whereas Unity
                // assigns its own ids.
                id = Ids.Count + 1;
                Ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(int nameID, float value) => GlobalFloats[nameID] = value;

        public static float GetGlobalFloat(int nameID) => GlobalFloats.TryGetValue(nameID, out float value) ? value : 0f;
    }
}
