using System;
using Newtonsoft.Json.Linq;
using Steamworks;
using UnityEngine;

/// <summary>
/// Account level and XP, shared by every slot and saved in the global document. Quests,
/// achievements, finished runs and duel runs give XP; each level up raises OnLevelUp with the new
/// level (SkinManager pays one skin currency per level).
/// </summary>
public class AccountManager : MonoBehaviour, IWickedSaveable
{
    private const int BaseNeededXP = 500;
    private const int NeededXPPerLevel = 100;
    private const int RunVictoryXP = 200;
    private const int RunDefeatXP = 50;
    private const int DuelVictoryXP = 200;
    private const int DuelDefeatXP = 50;

    public static event Action<int> OnLevelUp;
    public static event Action<int> OnXPChange;

    private static int level = 1;
    private static int currentXP;

    public static string PlayerName => SteamManager.Initialized ? SteamFriends.GetPersonaName() : "Player";

    public static int GetLevel() => level;

    /// <summary>
    /// XP gathered inside the current level.
    /// </summary>
    public static int GetCurrentXP() => currentXP;

    /// <summary>
    /// XP that fills the current level: 500 at level 1, 100 more per level.
    /// </summary>
    public static int GetNeededXP() => BaseNeededXP + NeededXPPerLevel * (level - 1);

    public static void AddXP(int amount)
    {
        if (amount <= 0) return;

        currentXP += amount;
        while (currentXP >= GetNeededXP())
        {
            currentXP -= GetNeededXP();
            level++;
            OnLevelUp?.Invoke(level);
        }

        OnXPChange?.Invoke(currentXP);
    }

    public static void RewardRun(bool victory) => AddXP(victory ? RunVictoryXP : RunDefeatXP);

    public static void RewardDuels(bool victory) => AddXP(victory ? DuelVictoryXP : DuelDefeatXP);

    #region IWickedSaveable
    public string GetKey()
    {
        return "AccountManager";
    }

    public void LegacyLoad()
    {
        FirstLoad();
    }

    public void FirstLoad()
    {
        level = 1;
        currentXP = 0;
        JObject data = WickedSaveManager.GetGlobalData(GetKey());
        if (data.TryGetValue("Level", out var savedLevel))
        {
            level = Mathf.Max(1, (int)savedLevel);
        }

        if (data.TryGetValue("XP", out var savedXP))
        {
            currentXP = (int)savedXP;
        }
    }

    /// <summary>
    /// Account data is global, so a slot change keeps it.
    /// </summary>
    public void SlotLoad()
    {
    }

    public JObject GetSavableDataGlobal()
    {
        return new JObject
        {
            { "Level", level },
            { "XP", currentXP },
        };
    }

    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }
    #endregion
}
