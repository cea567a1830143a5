/*
 * Keeps the history of duel matches in a static list, newest first, and saves it through the
 * global save data. RegisterParties must be called before AddRun. It snapshots the round and both
 * parties into the current match card, and AddRun then stamps the result and UTC time on that card
 * and inserts it at the front. FirstLoad and LegacyLoad both rebuild the list from the saved
 * "RunHistory" array, and GetSavableDataGlobal writes it back; the other save slots return null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

public class DuelHistoryManager : MonoBehaviour, IWickedSaveable
{
    public static DuelHistoryManager Instance;
    static List<DuelMatchCard> RunHistory = new List<DuelMatchCard>();

    DuelMatchCard currentMatch;

    private void Awake() 
    {
        Instance = this;
    }

    void DebugAdd()
    {
        AddRun(false);
        print("After After " + RunHistory.Count.ToString());
    }

    /// <summary>
    /// amount is clamped to the list size but index is not, so GetRange throws when index plus the
    /// clamped amount passes the end. For example, with 5 entries, (3, 10) becomes (3, 5) and
    /// throws.
    /// </summary>
    public static List<DuelMatchCard> GetRunHistory(int index, int amount) 
    {
        amount = Mathf.Min(amount, RunHistory.Count);
        return RunHistory.GetRange(index, amount);
    }

    public static List<DuelMatchCard> GetFullRunHistory() 
    {
        return GetRunHistory(0, RunHistory.Count);
    }

    public void RegisterParties()
    {
        // The hero lists are copied so later changes to the party lists do not alter this record;
        // the cards inside the lists are shared.
        currentMatch = new DuelMatchCard()
        {
            Round = DuelProgressManager.CurrentTurn,
            PlayerHeroes = new List<DuelHeroCard>(DuelPartyData.Instance.PlayerHeroes),
            EnemyHeroes = new List<DuelHeroCard>(DuelPartyData.Instance.EnemyHeroes),
        };
    }

    public void AddRun(bool victory) 
    {
        currentMatch.Victory = victory;
        currentMatch.Date = DateTime.UtcNow;
        // Inserting at 0 keeps the newest match first, which is what the overlay's page 0 shows.
        RunHistory.Insert(0, currentMatch);
    }

    public string GetKey()
    {
        return "DuelHistoryManager";
	}

	public void LegacyLoad()
	{
        // When the key is absent, the existing list is kept unchanged.
        if (!WickedSaveManager.GetGlobalData(GetKey()).TryGetValue("RunHistory", out JToken RunHistoryJson))
        {
            return;
        }
        RunHistory = new List<DuelMatchCard>();

        JArray runhistoryJson = (JArray)RunHistoryJson;
        foreach (var runHistoryJsonObject in runhistoryJson)
        {
            RunHistory.Add(new DuelMatchCard(runHistoryJsonObject));
        }
    }

	public JObject GetSavableDataGlobal()
	{
        JObject save = new JObject();
        // Each card's Serialize output becomes one element of the array that the load methods read
        // back.
        save.Add("RunHistory", new JArray(RunHistory.Select(x => x.Serialize())));
        return save;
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

	public void FirstLoad()
	{
        if (!WickedSaveManager.GetGlobalData(GetKey()).TryGetValue("RunHistory", out JToken RunHistoryJson))
        {
            return;
        }
        RunHistory = new List<DuelMatchCard>();

        JArray runhistoryJson = (JArray)RunHistoryJson;
        foreach (var runHistoryJsonObject in runhistoryJson)
        {
            RunHistory.Add(new DuelMatchCard(runHistoryJsonObject));
        }
    }

	public void SlotLoad()
	{

	}
}
