// Stand-in for the Chronos time-control asset's TimeManager: resetting time scale puts Unity's Time.timeScale back to 1.
using UnityEngine;

namespace Chronos
{
    public static class TimeManager
    {
        public static void ResetTimeScale()
        {
            Time.timeScale = 1f;
        }
    }
}
