// Stand-in for Unity's UnityEngine.QualitySettings: kept state only.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        internal static void Reset() => vSyncCount = 1;
    }
}
