/*
 * Keeps one snippet per save slot, writing the whole list into global data and the slot's own
 * snippet into local data. GenerateCurrentSnippet alternates between two behaviours. One call
 * builds a fresh snippet from achievements, crowns, playtime and zone count. The next call returns
 * that same snippet, so a global and a local save in one pass share one snapshot. FirstLoad
 * rebuilds the list from saved JSON and pads it with nulls to at least three entries.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveSnippetManager : MonoBehaviour, IWickedSaveable
{
    private List<SaveSnippetData> saveSnippets = new List<SaveSnippetData>();
    public static SaveSnippetManager Instance;
    SaveSnippetData currentSnippet;
    /// <summary>
    /// Toggles on every GenerateCurrentSnippet call: odd calls build a snippet and even calls reuse
    /// it.
    /// </summary>
    bool currentSnippetFlag;

    public List<SaveSnippetData> GetSaveSnippets() => saveSnippets;

    public SaveSnippetData GetSaveSnippet(int index) => saveSnippets.SafeIndex(index);

    void PrintSnippets() => GetSaveSnippets().ForEach(x => print(x.ToString()));

    void Awake()
    {
        // Only the first instance registers. Later ones destroy this component, not its object.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    SaveSnippetData GenerateCurrentSnippet()
    {
        if (currentSnippetFlag)
        {
            currentSnippetFlag = false;
            return currentSnippet;
        }
        else
        {
            currentSnippetFlag = true;
            currentSnippet = new SaveSnippetData()
            {
                CompletedAchievements = AchievementManager.GetCompleteCount(),
                Progress = ZonesManager.GetTotalCrowns(),
                Playtime = WickedSaveManager.GetSlotSpecificData<long>("Playtime", 0L),
                CurrentZone = ZonesManager.GetCompleteCount(),
                SaveDate = System.DateTime.Now
            };
            return currentSnippet;
        }
    }
    public void ResetSaveSnippet(int index)
    {
        // Sets a slot to null, which is saved as an empty entry. The index must be inside the
        // list.
        saveSnippets[index] = null;
    }
    public string GetKey()
    {
        return "SaveSnippetManager";
    }

    public JObject GetSavableDataGlobal()
    {
        // Slots are 1-based, so slot 1 writes index 0.
        saveSnippets[WickedSaveManager.CurrentSaveSlot - 1] = GenerateCurrentSnippet();
        // Null slots become JSON nulls through the null-conditional Serialize.
        return new JObject() {
            {"GlobalSnippets", new JArray(saveSnippets.Select(x => x?.Serialize()))}
        };
    }

    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return new JObject(){
            {"SlotSnippet", GenerateCurrentSnippet().Serialize()}
        };
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }

    public void LegacyLoad()
    {
        // Legacy saves start with three empty slots.
        saveSnippets = new List<SaveSnippetData>() {
             null,
             null,
             null
         };

    }

    public void FirstLoad()
    {

        saveSnippets = new();
        if (WickedSaveManager.GetGlobalData(GetKey()).TryGetValue("GlobalSnippets", out var tok))
        {
            // A null entry stays null so the slot remains empty.
            foreach (JToken item in (JArray)tok)
            {
                // Each non-null entry is built through the JSON constructor.
                saveSnippets.Add(item == null || item.Type == JTokenType.Null ? null : new SaveSnippetData(item));
            }
        }

        //Fill to 3 empty slots
        for (int i = saveSnippets.Count; i < 3; i++)
        {
            saveSnippets.Add(null);
        }
    }

    /// <summary>
    /// Nothing is read per slot, because snippets come from global data.
    /// </summary>
    public void SlotLoad()
    {

    }
}
