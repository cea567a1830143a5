/*
 * Gives gold rewards from fixed tables: normal and elite combat gold by the current map tier, and
 * duel gold by turn. Only one instance is kept: the first to wake becomes Instance and survives
 * scene loads, while any later one removes its own component.
 */
using System.Collections.Generic;

using UnityEngine;

public class GoldPerCombatLayer : MonoBehaviour
{
    [SerializeField]
    private List<CombatDifficulties> difficultyArray = new List<CombatDifficulties>();

    [SerializeField]
    private List<int> goldRewards = new List<int>();

    /// <summary>
    /// Indexes 0 to 4 match Tier1 to Tier5, so a Tier3 normal combat pays 9.
    /// </summary>
    private readonly List<int> goldRewardsNormal = new List<int> { 7, 8, 9, 10, 12 };

    /// <summary>
    /// Uses the same tier indexing as the normal table, so a Tier3 elite combat pays 3.
    /// </summary>
    private readonly List<int> goldRewardsElite = new List<int> { 1, 2, 3, 4, 5 };

    /// <summary>
    /// Indexed by duel turn minus one: turn 1 pays 7 and turn 10 pays 16.
    /// </summary>
    private readonly List<int> duelGoldRewards = new List<int> { 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };

    public static GoldPerCombatLayer Instance;

    private void Awake()
    {
        if (Instance)
        {
            // Destroy(this) removes only this component; its GameObject stays.
            Destroy(this);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
    }

    public int GetGoldUsingTierNormal()
    {
        int gold;
        switch (MapGlobalInfo.GetCurrentTier())
        {
            case MapGlobalInfo.GameplayTier.Tier1:
                gold = goldRewardsNormal[0];
                break;

            case MapGlobalInfo.GameplayTier.Tier2:
                gold = goldRewardsNormal[1];
                break;

            case MapGlobalInfo.GameplayTier.Tier3:
                gold = goldRewardsNormal[2];
                break;

            case MapGlobalInfo.GameplayTier.Tier4:
                gold = goldRewardsNormal[3];
                break;

            case MapGlobalInfo.GameplayTier.Tier5:
                gold = goldRewardsNormal[4];
                break;

            // A tier outside Tier1 to Tier5 falls back to the Tier1 reward of 7.
            default:
                gold = goldRewardsNormal[0];
                break;
        }

        return gold;
    }

    public int GetGoldUsingTierElite()
    {
        int gold;
        switch (MapGlobalInfo.GetCurrentTier())
        {
            case MapGlobalInfo.GameplayTier.Tier1:
                gold = goldRewardsElite[0];
                break;

            case MapGlobalInfo.GameplayTier.Tier2:
                gold = goldRewardsElite[1];
                break;

            case MapGlobalInfo.GameplayTier.Tier3:
                gold = goldRewardsElite[2];
                break;

            case MapGlobalInfo.GameplayTier.Tier4:
                gold = goldRewardsElite[3];
                break;

            case MapGlobalInfo.GameplayTier.Tier5:
                gold = goldRewardsElite[4];
                break;

            default:
                gold = goldRewardsElite[0];
                break;
        }

        return gold;
    }

    public int GetDuelGold(int turn)
    {
        // turn is 1-based; a turn of 0 or above 10 falls outside the list, and the indexer throws
        // ArgumentOutOfRangeException.
        return duelGoldRewards[turn - 1];
    }
}
