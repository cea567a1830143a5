// Stand-in for Unity's UnityEngine.LayerMask: layer names (Unity's built-in ones; other names get a free user layer on first use).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public static int NameToLayer(string layerName)
        {
            int free = -1;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == layerName) return i;
                if (names[i] == null && i >= 8 && free < 0) free = i;
            }
            if (free < 0 || string.IsNullOrEmpty(layerName)) return -1;
            names[free] = layerName;
            return free;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
    }
}
