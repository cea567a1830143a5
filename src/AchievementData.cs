/*
 * Asset that holds one achievement's definition (name, icon, XP, goal, item unlocks, optional
 * trigger) together with its runtime state (Progress, Completed, Extras). Progress moves through
 * AddProgress or ReplaceIfBigger. Each does nothing while AchievementManager reports achievements
 * disabled, pushes the state to ConnectionManager.AchievementConnection, and calls SetComplete
 * once the goal is reached. SetComplete acts once: it marks the asset complete, tells
 * AchievementManager and unlocks the listed items. GetSaveData and LoadData round-trip Progress
 * and Extras as JSON and let the trigger save or load alongside.
 */
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[CreateAssetMenu(fileName = "AchievementTriggerKill", menuName = "King/Achievements/Data")]
public class AchievementData : SerializedScriptableObject
{
    public int Index; //organization.
    public string Name; //Non Mutable Name.
    public Sprite Icon;
    public int XP = 25;
    public int Progress = 0;
    public int ProgressTotal = 1;
    public bool Completed;
    public JObject Extras = new JObject();
    public List<string> Tags = new List<string>();
    public List<ItemData> ItemUnlock = new List<ItemData>();
    public AchievementTriggerBase AchievementTrigger; //monobehaviours cant be held in a scriptable object but the data can be accessed from outside

    public void AddProgress(int amount = 1)
    {
        if (!AchievementManager.IsAchievementsEnabled()) { return; }
        Progress += amount;

        ConnectionManager.AchievementConnection.SetProgress(this);
        // The >= check means overshooting the goal also completes. Repeat calls after completion
        // stop at SetComplete's Completed guard.
        if (Progress >= ProgressTotal) { SetComplete(); }
    }

    public void ReplaceIfBigger(int amount)
    {
        if (!AchievementManager.IsAchievementsEnabled()) { return; }

        // Keeps the larger value. For example, stored 7 and reported 5 stays 7, so lower reports
        // never reduce progress.
        Progress = Mathf.Max(Progress, amount);
        ConnectionManager.AchievementConnection.SetProgress(this);
        if (Progress >= ProgressTotal) { SetComplete(); }
    }

    public void SetComplete()
    {
        if (!AchievementManager.IsAchievementsEnabled()) { return; }
        // Stops a second completion from re-notifying the manager and unlocking the items again.
        if (Completed) { return; }

        // Runs before AchievementManager.SetComplete, so the manager already sees Completed true
        // and Progress at least ProgressTotal.
        ForceComplete();

        AchievementManager.SetComplete(this);
        if (!ItemUnlock.IsEmpty())
        {
            ItemUnlock.ForEach(x => { ItemManager.UnlockItem(x); });
        }
    }

    public void DebugReset()
    {
        Clear();
        if (WickedSaveManager.Instance) { WickedSaveManager.Instance.SaveAll(); }
    }
    public void DebugAdd50pctProggress()
    {
        // Rounds half the goal up; for example, ProgressTotal 5 adds 3. It goes through
        // AddProgress, so it can trigger completion.
        AddProgress(Mathf.CeilToInt(((float)ProgressTotal) / 2f));
    }

    public JObject GetSaveData()
    {
        //if has a trigger custom save information.
        if (AchievementTrigger)
        {
            AchievementTrigger.Save();
        }

        JObject data = new JObject();
        data.Add("Progress", Progress);
        // Extras is left out when empty. LoadData then keeps whatever Extras the asset already
        // holds.
        if (!Extras.IsNullOrEmpty())
        {
            data.Add("Extras", Extras);
        }
        return data;
    }

    public void LoadData(JObject saveData)
    {
        JToken progress;
        if (saveData.TryGetValue("Progress", out progress))
        {
            Progress = (int)progress;
        }
        // Completed is derived rather than loaded, so it follows the current ProgressTotal. If
        // "Progress" is absent, the existing Progress is used.
        Completed = Progress >= ProgressTotal;

        JToken extras;
        if (saveData.TryGetValue("Extras", out extras))
        {
            // This cast throws if the saved "Extras" value is not a JSON object.
            Extras = (JObject)extras;
        }
        if (AchievementTrigger)
        {
            AchievementTrigger.Load();
        }
    }

    public void SetUpTriggers()
    {
        if (AchievementTrigger) { AchievementTrigger.Subscribe(this); }
    }

    public void Clear()
    {
        Completed = false;
        Progress = 0;
        Extras.RemoveAll();
    }

    public void ForceComplete()
    {
        // Max keeps any overshoot; for example, 12 of 10 stays 12.
        Progress = Mathf.Max(Progress, ProgressTotal);
        Completed = true;
    }

    public string GetExtraTooltip()
    {
        if (!AchievementTrigger) { return ""; }
        return AchievementTrigger.TooltipExtra();
    }

    public bool ShouldShowNotification()
    {
        JToken a;
        // A missing "Viewed" key counts as unviewed, so a completed achievement notifies until
        // MarkAsViewed sets it.
        return Completed && (!Extras.TryGetValue("Viewed", out a) || !a.Value<bool>());
    }

    public void MarkAsViewed()
    {
        Extras["Viewed"] = true;
        // Unlike the progress methods, this skips the enabled check and pushes the updated Extras
        // through SetProgress.
        ConnectionManager.AchievementConnection.SetProgress(this);
    }
}
