/*
 * Wraps Steam user stats for achievements. Each call first checks that Steam is initialized and
 * otherwise does nothing or returns false. An achievement index maps to the Steam names
 * "ACHIEVEMENT_" + index and "STAT_" + index; for example, index 4 gives "ACHIEVEMENT_4" and
 * "STAT_4". Changes are pushed with StoreStats right after they are made.
 */
using System.Collections;
using UnityEngine;

public class ConnectionSteamAchievement : IConnectionAchievement
{
    public IEnumerator Initialize()
    {
        yield break;
    }

    public bool IsReady()
    {
        return SteamManager.Initialized;
    }

    public void SetComplete(AchievementData achievementData)
    {
        if (!SteamManager.Initialized) return;

        string id = "ACHIEVEMENT_" + achievementData.Index;
        // An achievement that is already unlocked is left alone, which avoids a redundant store
        // call.
        if (Steamworks.SteamUserStats.GetAchievement(id, out bool complete) && complete)
        {
            return;
        }

        Steamworks.SteamUserStats.SetAchievement(id);
        Steamworks.SteamUserStats.StoreStats();
        
    }

    /// <summary>
    /// Unlike SetComplete, this skips the already-unlocked check and always sets and stores the
    /// achievement.
    /// </summary>
    public void ForceComplete(AchievementData achievementData)
    {
        if (!SteamManager.Initialized) return;

        string id = "ACHIEVEMENT_" + achievementData.Index;
        Debug.LogWarning($"[Achiev] FORCE unlock {achievementData.Index} (guard bypassed)");
        Steamworks.SteamUserStats.SetAchievement(id);
        Steamworks.SteamUserStats.StoreStats();
    }


    public bool GetComplete(int achievementID)
    {
        if (!SteamManager.Initialized) return false;

        var id = "ACHIEVEMENT_" + achievementID;
        // The return value is not checked, so complete is returned as whatever the out parameter
        // holds if the lookup fails.
        Steamworks.SteamUserStats.GetAchievement(id, out bool complete);
        return complete;

    }

    public void Reset(int achievementID)
    {
        if (!SteamManager.Initialized) return;
        string id = "ACHIEVEMENT_" + achievementID;
        Steamworks.SteamUserStats.ClearAchievement(id);
        Steamworks.SteamUserStats.StoreStats();
    }

    public void ResetAll()
    {
        if (!SteamManager.Initialized) return;
        // Passing true tells Steam to clear achievements as well as stats.
        Steamworks.SteamUserStats.ResetAllStats(true);
    }

    public void SetProgress(AchievementData achievementData)
    {
        if (!SteamManager.Initialized) return;

        string id = "ACHIEVEMENT_" + achievementData.Index;
        // Progress stops being written once the matching achievement is unlocked, even though
        // progress is stored under the separate STAT_ name.
        if (Steamworks.SteamUserStats.GetAchievement(id, out bool complete) && complete) return;

        id = "STAT_" + achievementData.Index;
        Steamworks.SteamUserStats.SetStat(id, achievementData.Progress);
        Steamworks.SteamUserStats.StoreStats();
    }
}
