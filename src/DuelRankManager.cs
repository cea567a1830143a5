/*
 * Tracks the player's duel rank through an unranked ladder and the hand-off into server-checked
 * Ranked play, keeping every value in static fields behind one component instance. Victory and
 * Loss update points, streak and bracket; reaching Ranked sends an entry request, and the server's
 * answer arrives through ApproveRanked or RejectRanked. Server data carrying a newer season calls
 * SeasonChange, which awards trophies and moves the player down brackets for each elapsed season.
 * State is persisted through the IWickedSaveable global save, read back in FirstLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DuelRankManager : MonoBehaviour, IWickedSaveable
{
    public static DuelRanks CurrentRank = DuelRanks.Bronze;
    /// <summary>
    /// Brackets count down: a rank starts at its innerBrackets size (5) and bracket 1 is the top of
    /// that rank.
    /// </summary>
    public static int CurrentBracket = 5;
    public static int CurrentPoints = 0;

    public static DuelRanks PreviousRank = DuelRanks.Bronze;
    public static int PreviousBracket = 0;
    public static int PreviousPoints = 0;

    public static int PromotionPoints = 100;
    public static int LastPlayedSeason = 0;
    public static int CurrentStreak = 0;

    public static int MatchesThisSeason = 0;
    public static int WinsThisSeason = 0;

    public static int CurrentRankedPoints = 0;

    public static DuelRankManager Instance;

    public static Action<DuelRanks> OnRankChange;
    public static Action OnRankedValidationReturn;

    public static Dictionary<DuelRanks, int> Trophies = new()
    {
        { DuelRanks.Bronze, 0 },
        { DuelRanks.Silver, 0 },
        { DuelRanks.Gold, 0 }
    };

    /// <summary>
    /// Set by RejectRanked and saved; while true, Victory stops awarding unranked points.
    /// </summary>
    private static bool triedRanked = false;

    public void DebugRankGold()
    {
        SetRankMaxGold();
        PrintData();
    }

    public void PrintData()
    {
        print("Current rank: " + CurrentRank);
        print(GetSavableDataGlobal().ToString(Newtonsoft.Json.Formatting.Indented));
    }

    private void Awake()
    {
        // A second component removes only itself, so Instance keeps pointing at the first one.
        if (Instance)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    #region rules

    // ServerLevel
    static JObject serverData = new JObject();

    public static void UpdateServerData(JToken serverData) => UpdateServerData(serverData as JObject);

    /// <summary>
    /// Only the timestamp and season keys are copied into the stored server data, replacing what
    /// was there; a season that parses as an int is passed to SeasonChange, which ignores seasons
    /// not newer than LastPlayedSeason.
    /// </summary>
    public static void UpdateServerData(JObject newServerData)
    {
        if (newServerData["timestamp"] == serverData["timestamp"])
        {
            return;
        }

        serverData = new();
        List<string> keys = new() { "timestamp", "season" };
        foreach (string keyName in keys)
        {
            serverData.Add(keyName, newServerData[keyName]);
        }

        if (int.TryParse(serverData["season"].ToString(), out int season))
        {
            SeasonChange(season);
        }
    }

    /// <summary>
    /// Counts the match and win first, then either reports to the server (Ranked), stops (ranked
    /// attempt refused), or runs the unranked ladder; returns true only when this win carried the
    /// player into Ranked and the entry request was sent.
    /// </summary>
    public static bool Victory()
    {
        MatchesThisSeason++;
        WinsThisSeason++;
        if (CurrentRank == DuelRanks.Ranked)
        {
            DuelServerComs.SendRankedData();
            return false;
        }

        if (triedRanked)
        {
            return false;
        }

        if (UnrankedVictory())
        {
            DuelServerComs.SendRankedEnter();
            return true;
        }

        print(string.Format("Rank update: {0} - {1}: {2}", CurrentRank, CurrentBracket, CurrentPoints));
        return false;
    }

    public static void Loss()
    {
        MatchesThisSeason++;
        if (CurrentRank == DuelRanks.Ranked)
        {
            DuelServerComs.SendRankedData();
            return;
        }

        Instance.UnrankedLoss();
        print(string.Format("Loss: {0} - {1}: {2}", CurrentRank, CurrentBracket, CurrentPoints));
    }

    /// <summary>
    /// Points per win are 50 plus 25 per current streak, capped at 100: streak 0 gives 50, streak 1
    /// gives 75, streak 2 or more gives 100. From 0 points, two straight wins reach 125 and clear
    /// the 100-point promotion line.
    /// </summary>
    static bool UnrankedVictory()
    {
        PreviousPoints = CurrentPoints;

        PreviousRank = CurrentRank;
        PreviousBracket = CurrentBracket;

        CurrentPoints += Mathf.Min(50 + CurrentStreak * 25, 100);
        CurrentStreak++;

        if (CurrentPoints < PromotionPoints)
        {
            return false;
        }

        // Below the top bracket a promotion just moves one bracket up and restarts points at 0;
        // e.g. Silver 3 becomes Silver 2.
        if (CurrentBracket > 1)
        {
            CurrentPoints = 0;
            CurrentBracket--;
            RewardManager.Instance.AddRewardRank();
            return false;
        }

        DuelRanks lastRank = CurrentRank;
        // The loop stops before the last entry, so Ranked is never advanced from; only Gold
        // bracket 1 can step into Ranked here.
        for (int index = 0; index < rankOrder.Count - 1; index++)
        {
            if (rankOrder[index] == CurrentRank)
            {
                CurrentRank = rankOrder.SafeIndex(index + 1);
                break;
            }
        }

        // Ranked stays set locally until the server answers through ApproveRanked or RejectRanked.
        if (CurrentRank == DuelRanks.Ranked)
        {
            return true;
        }

        if (lastRank == CurrentRank)
        {
            // When no next rank was found, points are held at 99 so the player stays one win from
            // promotion.
            CurrentPoints = 99;
            return false;
        }

        RewardManager.Instance.AddRewardRank();
        // A new rank starts at its bottom bracket, e.g. Silver 5.
        if (innerBrackets.TryGetValue(CurrentRank, out int strm))
        {
            CurrentBracket = strm;
        }

        CurrentPoints = 0;

        OnRankChange?.Invoke(CurrentRank);

        return false;
    }

    void UnrankedLoss()
    {
        CurrentStreak = 0;
        PreviousPoints = -1;
    }

    public static void SeasonChangeDebug(int extraSeasons = 1)
    {
        SeasonChange(LastPlayedSeason + extraSeasons);
    }

    /// <summary>
    /// Seasons that are not newer are ignored. winnedSeasonBefore holds only when the player won in
    /// the season that just ended and exactly one season passed.
    /// </summary>
    public static void SeasonChange(int newSeason)
    {
        if (LastPlayedSeason >= newSeason)
        {
            return;
        }

        int index = rankOrder.FindIndex((DuelRanks x) => x == CurrentRank);

        int seasonDifference = newSeason - LastPlayedSeason;
        bool winnedSeasonBefore = WinsThisSeason > 0 && seasonDifference == 1;

        LastPlayedSeason = newSeason;
        CurrentPoints = 0;

        if (MatchesThisSeason > 0)
        {
            // Trophies has no Ranked entry, so a Ranked player gets only the reward call; the
            // reward uses the rank index from before any demotion.
            if (Trophies.TryGetValue(CurrentRank, out int val))
            {
                Trophies[CurrentRank] = val + 1;
            }

            RewardManager.Instance.AddRewardTrophy(index);
        }

        MatchesThisSeason = 0;
        WinsThisSeason = 0;

        // A refused player who kept winning in Gold gets another try: the block is lifted and the
        // player is set to Gold 1 at 99 points, one win from Ranked.
        if (CurrentRank == DuelRanks.Gold && triedRanked && winnedSeasonBefore)
        {
            triedRanked = false;
            SetRankMaxGold();

            WickedSaveManager.Instance.SaveAll();
            return;
        }

        if (CurrentRank == DuelRanks.Ranked && winnedSeasonBefore)
        {
            return;
        }

        // Each elapsed season moves one bracket down; overflowing a rank drops to bracket 1 of the
        // rank below and carries the rest. Trace Silver 5 with two seasons: remaining 1, bracket 7
        // > 5 so Bronze 1 with one season left; next pass gives Bronze 2. Ranked without a
        // qualifying win drops to Gold 1.
        do
        {
            if (!innerBrackets.TryGetValue(CurrentRank, out int innerBracket))
            {
                innerBracket = 1;
            }

            int remaining = innerBracket + 1 - CurrentBracket;

            CurrentBracket += seasonDifference;
            seasonDifference -= remaining;

            if (CurrentBracket > innerBracket)
            {
                // Bronze has no lower rank, so the player stops at its bottom bracket.
                if (CurrentRank == DuelRanks.Bronze)
                {
                    CurrentBracket = innerBracket;
                    break;
                }

                CurrentBracket = 1;
                CurrentRank = rankOrder.SafeIndex(--index);
                // Out of Gold, a refused ranked attempt no longer holds the wins back.
                triedRanked = false;
            }
        } while (seasonDifference > 0);


        WickedSaveManager.Instance.SaveAll();
    }

    /// <summary>
    /// Counts brackets climbed from Bronze 5: full brackets of every lower rank plus progress in
    /// the current one. Silver 3 gives 5 + (5 - 3) = 7; Gold 1 gives 14; Ranked gives 15.
    /// </summary>
    public static int GetRankBracketNumber()
    {
        int number = 0;

        int i = 0;
        List<DuelRanks> previousRanks = new();
        for (; i < rankOrder.Count; i++)
        {
            if (rankOrder[i] == CurrentRank)
            {
                break;
            }

            previousRanks.Add(rankOrder[i]);
        }

        foreach (DuelRanks r in previousRanks)
        {
            if (innerBrackets.TryGetValue(r, out int strm))
            {
                number += strm;
            }
        }

        if (innerBrackets.TryGetValue(CurrentRank, out int val))
        {
            number += val - CurrentBracket;
        }

        return number;
    }

    static void SetRankMaxGold()
    {
        CurrentRank = DuelRanks.Gold;
        CurrentBracket = 1;
        CurrentPoints = 99;
    }

    /// <summary>
    /// Rank change listeners are notified before the validation listeners, then everything is
    /// saved.
    /// </summary>
    public static void ApproveRanked()
    {
        CurrentRank = DuelRanks.Ranked;
        CurrentBracket = 1;
        CurrentPoints = 100;

        OnRankChange?.Invoke(CurrentRank);
        OnRankedValidationReturn?.Invoke();
        WickedSaveManager.Instance.SaveAll();
    }

    /// <summary>
    /// Server refused: back to top Gold at 99 points, with further unranked promotion blocked, across
    /// restarts, until the next qualifying season change or a drop out of Gold.
    /// </summary>
    public static void RejectRanked()
    {
        CurrentRank = DuelRanks.Gold;
        CurrentBracket = 1;
        CurrentPoints = 99;
        triedRanked = true;

        OnRankedValidationReturn?.Invoke();
        WickedSaveManager.Instance.SaveAll();
    }

    #endregion

    #region Save related methods

    public string GetKey()
    {
        return "DuelRankManager";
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

    public JObject GetSavableDataGlobal()
    {
        // Ranks are stored as their int values; FirstLoad casts them back.
        JObject jsonData = new()
        {
            { "CurrentRank", (int)CurrentRank },
            { "PreviousRank", (int)PreviousRank },
            { "CurrentBracket", CurrentBracket },
            { "CurrentPoints", CurrentPoints },
            { "LastPlayedSeason", LastPlayedSeason },
            { "CurrentStreak", CurrentStreak },
            { "MatchesThisSeason", MatchesThisSeason },
            { "WinsThisSeason", WinsThisSeason },
            { "TriedRanked", triedRanked },

            // ServerLevel
            { "serverData", serverData },

            {
                "Trophies",
                JObject.FromObject(Trophies)
            }
        };
        return jsonData;
    }

    public void LegacyLoad()
    {
    }

    public void SlotLoad()
    {
    }

    public void FirstLoad()
    {
        JObject json = WickedSaveManager.GetGlobalData(GetKey());

        if (json.TryGetValue("CurrentRank", out JToken token))
        {
            CurrentRank = (DuelRanks)(int)token;
        }
        if (json.TryGetValue("PreviousRank", out token))
        {
            PreviousRank = (DuelRanks)(int)token;
        }

        if (json.TryGetValue("CurrentBracket", out token))
        {
            CurrentBracket = (int)token;
        }
        if (json.TryGetValue("CurrentPoints", out token))
        {
            CurrentPoints = (int)token;
        }

        if (json.TryGetValue("LastPlayedSeason", out token))
        {
            LastPlayedSeason = (int)token;
        }

        if (json.TryGetValue("CurrentStreak", out token))
        {
            CurrentStreak = (int)token;
        }

        if (json.TryGetValue("MatchesThisSeason", out token))
        {
            MatchesThisSeason = (int)token;
        }
        if (json.TryGetValue("WinsThisSeason", out token))
        {
            WinsThisSeason = (int)token;
        }
        if (json.TryGetValue("TriedRanked", out token))
        {
            triedRanked = (bool)token;
        }

        // ServerLevel
        if (json.TryGetValue("serverData", out token))
        {
            serverData = token as JObject;
        }

        // Trophies is reset first so a save without the key loads with zero counts rather than
        // keeping earlier values.
        Trophies = new()
        {
            { DuelRanks.Bronze, 0 },
            { DuelRanks.Silver, 0 },
            { DuelRanks.Gold, 0 }
        };

        if (json.TryGetValue("Trophies", out token))
        {
            Trophies = token.ToObject<Dictionary<DuelRanks, int>>();
        }
    }
    #endregion

    #region definitions

    const int victoryPoints = 50;
    const int victoryPointsLimit = 100;
    const int victoryPointsPerStreak = 25;

    static readonly List<DuelRanks> rankOrder = new()
    {
        DuelRanks.Bronze, DuelRanks.Silver, DuelRanks.Gold, DuelRanks.Ranked
    };

    static readonly Dictionary<DuelRanks, int> innerBrackets = new()
    {
        { DuelRanks.Bronze, 5 },
        { DuelRanks.Silver, 5 },
        { DuelRanks.Gold, 5 },
        { DuelRanks.Ranked, 1 },
    };
    #endregion
}
