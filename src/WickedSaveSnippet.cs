/*
 * Holds the game mode names, which serve as keys for saved run data, and a summary of one save
 * slot built from its JSON data. The summary reads only timestamp, playtime and completed
 * achievements; any entry that is missing leaves its field at the default.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Lean.Localization;

public class GameModeKeys
{
    public const string 
        Campaign = "Campaign",
        Duel = "Duel",
        Loop = "Loop",
        JKJK = "JKJK",
        WeeklyCampaign = "WeeklyCampaign",
        Tutorial = "Tutorial",
        Endless = "Endless";
}

public class WickedSaveSnippet
{
    public int CompletedAchievements;
    public int MaxLoops;
    public int Runs;
    public int Progress;
    public long Playtime;
    public DateTime Timestamp;

    /// <summary>
    /// The timestamp is read as a long tick count; this constructor does not set MaxLoops, Runs or
    /// Progress.
    /// </summary>
    public WickedSaveSnippet(JObject data)
    {
        if (data.TryGetValue(WickedSaveManager.TimestampKey, out var timestampToken))
            Timestamp = new DateTime((long) timestampToken);
        
        if (data.TryGetValue(WickedSaveManager.PlaytimeKey, out var playtimeToken))
            Playtime = (long)playtimeToken;
        
        // Achievements are counted only when the AchievementManager section exists and holds
        // AchievementCompleted; the section must be a JSON object, otherwise the cast throws.
        if (data.TryGetValue("AchievementManager", out var alcToken) &&
            ((JObject)alcToken).TryGetValue("AchievementCompleted", out var alcSaveNode))
        {
            CompletedAchievements = (int)alcSaveNode;
        }
    }

    public override string ToString()
    {
        return $"CompletedAchievements: {CompletedAchievements}\n" +
               $"MaxLoops: {MaxLoops}\n" +
               $"Runs: {Runs}\n" +
               $"Progress: {Progress}\n" +
               $"Playtime: {Playtime}\n" +
               $"Timestamp: {Timestamp.ToString()}";
    }
}
