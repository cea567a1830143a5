/*
 * Summary of one save slot for display: playtime, save time, achievements, progress and zone
 * count, convertible to and from JSON.
 */
using System;
using Newtonsoft.Json.Linq;

public class SaveSnippetData
{
    public long Playtime;
    public DateTime SaveDate;
    public int CompletedAchievements, Progress, CurrentZone;


    /// <summary>
    /// Required for serializer
    /// </summary>
    public SaveSnippetData() { }

    //Constructor for when fetched from JSON
    public SaveSnippetData(JToken data)
    {
        // Null or empty data leaves every field at its default. Otherwise all five keys are read
        // with casts, so a missing one fails.
        if (data.IsNullOrEmpty()) { return; }

        Playtime = (long)data["Playtime"];
        // SaveDate is stored as ticks, matching Serialize.
        SaveDate = new DateTime((long)data["SaveDate"]);
        CompletedAchievements = (int)data["CompletedAchievements"];
        Progress = (int)data["Progress"];
        CurrentZone = (int)data["CurrentZone"];
    }

    public bool Is100Complete() {
        // Counts as complete when completed achievements reach or exceed the total.
        return CompletedAchievements >= AchievementManager.AchievemntCount;
    }

    public JObject Serialize()
    {
        return new JObject() {
            {"Playtime", Playtime },
            {"SaveDate", SaveDate.Ticks},
            {"CompletedAchievements", CompletedAchievements},
            {"Progress", Progress },
            {"CurrentZone", CurrentZone }
        };
    }

    public override string ToString()
    {
        return Serialize().ToString(Newtonsoft.Json.Formatting.Indented);
    }

}
