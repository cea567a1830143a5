/*
 * Keeps a points-sorted copy of the duel leaderboard and last week's top entries from server data,
 * remembers the local player's own entry, and schedules a new fetch five minutes after each
 * update. Opponent picking filters the board by a whitelist, removes the player, and takes a
 * window of up to five entries around the player's points. Both lists are saved and restored
 * through the global save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DuelLeaderboardManager : MonoBehaviour, IWickedSaveable
{
    public static DuelLeaderboardManager Instance;

    private static List<LeaderboardPlayerCard> playerLeaderboard = new List<LeaderboardPlayerCard>();

    public static List<LeaderboardPlayerCard> playerLastWeekTop3 = new List<LeaderboardPlayerCard>();

    private static LeaderboardPlayerCard playerCard;

    public static Action OnLeaderboardUpdate;

    private static Coroutine leaderboardUpdateCoroutine;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    #region Data

    /// <summary>
    /// Last week's top list is rebuilt before the current leaderboard is loaded.
    /// </summary>
    public static void UpdateServerData(JObject serverData)
    {
        playerLastWeekTop3.Clear();
        foreach (JToken top in serverData["lastWeekTop"])
        {
            playerLastWeekTop3.Add(new(top as JObject));
        }

        UpdateLeaderboard(serverData["currentLeaderboard"].Value<JObject>());
    }

    public static void UpdateLeaderboard(JObject serverData)
    {
        if (serverData == null)
        {
            return;
        }

        // Entries whose ID matches the connected player's ID become playerCard; a previous
        // playerCard is kept when no entry matches.
        playerLeaderboard.Clear();

        foreach (KeyValuePair<string, JToken> item in serverData)
        {
            if (item.Value == null || item.Value.Type == JTokenType.Null)
            {
                continue;
            }

            LeaderboardPlayerCard card = new(item.Value as JObject);
            playerLeaderboard.Add(card);
            if (card.ID == ConnectionManager.ServerConnection.GetPlayerID())
            {
                playerCard = card;
            }
        }

        playerLeaderboard.Sort((a, b) => a.Points > b.Points ? -1 : 1);
        OnLeaderboardUpdate?.Invoke();

        // StartCoroutine runs the new coroutine up to its first yield before this assignment, so
        // the field still holds the previous coroutine when it is stopped there; only the newest
        // timer survives.
        leaderboardUpdateCoroutine = Instance.StartCoroutine(LeaderboardUpdateCall());
    }

    static IEnumerator LeaderboardUpdateCall()
    {
        if (leaderboardUpdateCoroutine != null)
        {
            Instance.StopCoroutine(leaderboardUpdateCoroutine);
        }

        // Real-time wait, so the five-minute refresh is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(300);

        DuelServerComs.Instance.FetchRankedDataExternal();
        leaderboardUpdateCoroutine = null;
    }

    /// <summary>
    /// GetNearEnemies returns either an empty list or at least three entries, so null means too few
    /// eligible opponents.
    /// </summary>
    public static LeaderboardPlayerCard GetRandomNearEnemy(List<string> whiteList)
    {
        List<LeaderboardPlayerCard> enemies = GetNearEnemies(whiteList);
        return enemies.Count >= 2 ? enemies.Random() : null;
    }

    static List<LeaderboardPlayerCard> GetNearEnemies(List<string> whiteList)
    {
        print($"GetNearEnemies) playerLeaderboard.Count: {playerLeaderboard.Count}");
        foreach (LeaderboardPlayerCard item in playerLeaderboard)
        {
            print(item);
        }

        List<LeaderboardPlayerCard> auxList = playerLeaderboard
            .Where((x) => (playerCard == null || x.ID != playerCard.ID) && whiteList.Contains(x.ID))
            .ToList();
        if (auxList.Count < 3)
        {
            return new();
        }

        int i;
        // Finds the first opponent at or below the player's points, starting at index 2 and
        // stopping early enough for a five-entry window. With ten opponents and the first one at
        // or below the player at index 6, the window is indices 4 to 8: two above, three at or
        // below. Without a playerCard the scan runs to the end and takes the lowest five.
        for (i = 2; i < auxList.Count() - 3; i++)
        {
            if (playerCard != null && auxList[i].Points <= playerCard.Points)
            {
                break;
            }
        }

        print($"GetNearEnemies) auxList.Count: {auxList.Count}");
        foreach (LeaderboardPlayerCard item in auxList)
        {
            print(item);
        }

        return auxList.GetRange(i - 2, Mathf.Min(5, auxList.Count()));
    }

    #endregion

    #region save related methods

    public string GetKey()
    {
        return "DuelLeaderboardManager";
    }

    public void LegacyLoad()
    {
    }

    public void FirstLoad()
    {
        JObject json = WickedSaveManager.GetGlobalData(GetKey());

        if (json.TryGetValue("playerLeaderboard", out JToken token))
        {
            playerLeaderboard = token.ToObject<List<LeaderboardPlayerCard>>();
        }

        if (json.TryGetValue("playerLastWeekTop3", out token))
        {
            playerLastWeekTop3 = token.ToObject<List<LeaderboardPlayerCard>>();
        }
    }

    public void SlotLoad()
    {
    }

    public JObject GetSavableDataGlobal()
    {
        JObject jsonData = new()
        {
            { "playerLeaderboard", JToken.FromObject(playerLeaderboard) },
            { "playerLastWeekTop3", JToken.FromObject(playerLastWeekTop3) },
        };
        return jsonData;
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

    #region others

    public List<LeaderboardPlayerCard> GetFullLeaderboard()
    {
        return playerLeaderboard;
    }

    #endregion
}

/// <summary>
/// Constructed from a server entry with id, aWins, pWins, points and playerInfo; the parameterless
/// constructor serves the ToObject rebuild in FirstLoad.
/// </summary>
public class LeaderboardPlayerCard
{
    public string ID;

    public int Points;
    public int ActiveWins;
    public int PassiveWins;

    public PlayerCard PlayerInfo;

    public LeaderboardPlayerCard()
    {
    }

    public LeaderboardPlayerCard(JObject serverData)
    {
        this.ID = (string)serverData["id"];
        this.ActiveWins = (int)serverData["aWins"];
        this.PassiveWins = (int)serverData["pWins"];
        this.Points = (int)serverData["points"];

        this.PlayerInfo = new PlayerCard(serverData["playerInfo"].Value<JObject>());
    }

    /// <summary>
    /// Indented JSON, used by the print calls in GetNearEnemies.
    /// </summary>
    public override string ToString()
    {
        JObject json = new()
        {
            { "ID", ID.ToString() },
            { "Points", Points.ToString() },
            { "ActiveWins", ActiveWins.ToString() },
            { "PassiveWins", PassiveWins.ToString() },

            { "PlayerInfo", PlayerInfo.ToObject() },
        };
        return Newtonsoft.Json.JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented);
    }
}
