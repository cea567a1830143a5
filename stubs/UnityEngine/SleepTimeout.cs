// Stand-in for Unity's UnityEngine.SleepTimeout: the special Screen.sleepTimeout values.
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
