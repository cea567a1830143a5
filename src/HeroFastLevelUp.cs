/*
 * Spends shop tokens whose synergy matches one of a hero's synergies to level that hero up, and
 * picks tokens to take out of the shop based on party demand. CanFastLevelUp and HaveAnyTokenToUse
 * total the matching counts from ShopData.Instance.GetTokens(). FastLevelUp and UsePossibleTokens
 * rank the hero's synergies by how many other non-max-level party heroes share them, then drain
 * the least shared synergies first. They rewrite each spent token entry by removing it and
 * re-adding a smaller one. The Global methods rank every token by how many eligible party heroes
 * want its synergy, so the least wanted ones can be returned or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class HeroFastLevelUp : MonoBehaviour
{
    private HeroDataRework heroData;
    /// <summary>
    /// Static, so one value is shared by every instance; each HaveAnyTokenToUse call resets and
    /// overwrites it, and it is only read there.
    /// </summary>
    private static int tokensFound = 0;


    private void Awake()
    {
        heroData = GetComponent<HeroDataRework>();
    }

    // Prints whether the hero can be fast leveled up
    public void CanFastLevelUp()
    {
        // Uses the heroData cached in Awake; before Awake it is null and the check prints false.
        print(CanFastLevelUp(heroData));   
    }

    /// <summary>
    /// Checks if a hero can be fast leveled up
    /// </summary>
    public static bool CanFastLevelUp(HeroDataRework heroDataRework)
    {
        if (heroDataRework == null) return false;
        if (heroDataRework.IsMaxLevel()) return false;

        if (!ShopData.Instance)
            return false;
        
        // One token covers one unit of this amount, so a token total is compared to it directly.
        var xpMissing = heroDataRework.TokensMissingForNextLevel;
        var heroSynergies = heroDataRework.HeroSynergies;

        var allTokens = 0;

        // Only entries whose synergy the hero has are summed; for example, tokens A:2, B:3, C:5
        // with hero synergies A and B give 5, which passes when 4 are missing.
        foreach ((var synergy, var count) in ShopData.Instance.GetTokens())
        {
            if (heroSynergies.Contains(synergy))
            {
                allTokens += count;
            }
        }

        if (allTokens < xpMissing) return false;

        return true;
    }

    // Wrapper for the other method
    private void FastLevelUp()
    {
        FastLevelUp(heroData);
    }

    /// <summary>
    /// Spends the tokens necessary in order to advance a level with the hero
    /// </summary>
    public static void FastLevelUp(HeroDataRework heroDataRework)
    {
        // No need to fast level up a hero that is already max level
        if (heroDataRework.IsMaxLevel()) return;

        // Perform the check to have access to the shop
        if (!ShopData.Instance || !PartyData.Instance)
            return;

        // Gather the hero synergies
        var heroSynergies = heroDataRework.HeroSynergies;
        // Maps each of the hero's own synergies to 1 plus the number of other eligible party
        // heroes that also have it; a synergy repeated in HeroSynergies makes Add throw.
        var dict = new Dictionary<SynergyData, int>();

        // Add all synergies and count how many effective synergies each of them has relating to the selected hero
        foreach (SynergyData synergy in heroSynergies) dict.Add(synergy, 1);
        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            // Max-level heroes and the target hero itself are skipped, so they add no demand for a
            // synergy.
            if (!hero || hero == heroDataRework || hero.IsMaxLevel()) continue;

            foreach (SynergyData heroSynergy in hero.HeroSynergies)
            {
                if (!heroSynergies.Contains(heroSynergy)) continue;
                dict.TryGetValue(heroSynergy, out var value);
                dict[heroSynergy] = value + 1;
            }
        }

        // Ascending order spends the synergies fewest teammates want first, keeping shared tokens
        // for others; OrderBy is stable, so ties keep the dictionary's enumeration order.
        var ordered = dict.OrderBy(x => x.Value).Select(x => x.Key);

        // Consume the tokens
        var xpMissing = heroDataRework.TokensMissingForNextLevel;

        foreach (var synergy in ordered)
        {
            // FirstOrDefault on a tuple yields (null, 0) when no entry matches, which the next
            // line treats as "no tokens of this synergy".
            var tier = ShopData.Instance.GetTokens()
                .FirstOrDefault(x => x.tierGO == synergy);

            if (tier.tierGO == null && tier.count == 0) continue;

            // Example with 4 missing: an entry with 3 gives used 3 and leaves 1 missing, and the
            // entry is dropped; the next entry with 5 gives used 1 and is re-added as 4.
            var used = Mathf.Min(tier.count, xpMissing);

            xpMissing -= used;
            var newTier = (tier.tierGO, tier.count - used);
            // Entries are replaced rather than edited: the full original tuple is removed and a
            // reduced copy is added only when something is left.
            ShopData.Instance.RemoveTokens(tier);
            if (newTier.Item2 > 0)
                ShopData.Instance.AddTokens(newTier);

            if (xpMissing <= 0) break;
        }

        // Advance the level
        heroDataRework.AvanceNextLevel();
    }

    /// <summary>
    /// Unlike CanFastLevelUp, this is true as soon as at least one matching token exists, even if
    /// there are too few for a whole level.
    /// </summary>
    public static bool HaveAnyTokenToUse(HeroDataRework heroDataRework)
    {
        if (heroDataRework == null) return false;
        if (heroDataRework.IsMaxLevel()) return false;

        if (!ShopData.Instance)
            return false;

        var xpMissing = heroDataRework.TokensMissingForNextLevel;
        var heroSynergies = heroDataRework.HeroSynergies;

        tokensFound = 0;

        foreach ((var synergy, var count) in ShopData.Instance.GetTokens())
        {
            if (heroSynergies.Contains(synergy))
            {
                tokensFound += count;
            }
        }

        if (tokensFound == 0) return false;

        return true;
    }

    /// <summary>
    /// Spends matching tokens in the same least-shared-first order as FastLevelUp, but turns each
    /// token into one AddXP call instead of advancing a full level.
    /// </summary>
    public static void UsePossibleTokens(HeroDataRework heroDataRework)
    {

        // No need to fast level up a hero that is already max level
        if (heroDataRework.IsMaxLevel()) return;

        // Perform the check to have access to the shop
        if (!ShopData.Instance || !PartyData.Instance)
            return;

        // Gather the hero synergies
        var heroSynergies = heroDataRework.HeroSynergies;
        var dict = new Dictionary<SynergyData, int>();

        // Add all synergies and count how many effective synergies each of them has relating to the selected hero
        foreach (SynergyData synergy in heroSynergies) dict.Add(synergy, 1);
        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            if (!hero || hero == heroDataRework || hero.IsMaxLevel()) continue;

            foreach (SynergyData heroSynergy in hero.HeroSynergies)
            {
                if (!heroSynergies.Contains(heroSynergy)) continue;
                dict.TryGetValue(heroSynergy, out var value);
                dict[heroSynergy] = value + 1;
            }
        }

        var ordered = dict.OrderBy(x => x.Value).Select(x => x.Key);

        // Consume the tokens
        var xpMissing = heroDataRework.TokensMissingForNextLevel;

        foreach (var synergy in ordered)
        {
            var tier = ShopData.Instance.GetTokens()
                .FirstOrDefault(x => x.tierGO == synergy);

            if (tier.tierGO == null && tier.count == 0) continue;

            var used = Mathf.Min(tier.count, xpMissing);

            xpMissing -= used;

            // AddXP returning false stops the XP loop, but the stored count below is still reduced
            // by the full used amount.
            for (int i = 0; i < used; i++)
            {
                if (!heroDataRework.AddXP()) break;
            }

            var newTier = (tier.tierGO, tier.count - used);
            ShopData.Instance.RemoveTokens(tier);
            if (newTier.Item2 > 0)
                ShopData.Instance.AddTokens(newTier);

            if (xpMissing <= 0) break;
            // tier.count is the count before spending, so a matching entry that already held 0
            // ends the whole method instead of moving to the next synergy.
            if (tier.count == 0) return;
        }

    }

    /// <summary>
    /// Counts how many non-max-level party heroes have each synergy and walks them from most to
    /// least common. It removes and returns every matching token entry whole, in that order. Tokens
    /// whose synergy no eligible hero has are left in the shop. If either singleton is missing, it
    /// returns an empty list.
    /// </summary>
    public static List<(SynergyData tierGO, int count)> GetAndRemoveLowestPriorityTokensGlobal()
    {
        if (!ShopData.Instance || !PartyData.Instance)
            return new();

        var dict = new Dictionary<SynergyData, int>();

        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            if (!hero || hero.IsMaxLevel()) continue;

            foreach (SynergyData heroSynergy in hero.HeroSynergies)
            {
                if (!dict.ContainsKey(heroSynergy))
                    dict[heroSynergy] = 0;

                dict[heroSynergy]++;
            }
        }

        var orderedSynergies = dict.OrderByDescending(x => x.Value)
                                   .Select(x => x.Key);

        var retList = new List<(SynergyData tierGO, int count)>();

        foreach (var synergy in orderedSynergies)
        {
            var tier = ShopData.Instance.GetTokens()
                       .Where(t => t.tierGO == synergy)
                       .FirstOrDefault();

            // Skips the (null, 0) default that FirstOrDefault returns when the shop holds no entry
            // for this synergy.
            if (tier.tierGO != null || tier.count != 0)
            {
                retList.Add(tier);
                ShopData.Instance.RemoveTokens(tier);
            }   
        }

        return retList;
    }

    /// <summary>
    /// Picks one token without changing the shop. It prefers the largest pile whose synergy no
    /// eligible party hero has, and otherwise the largest pile among party synergies. For example,
    /// tokens A:2 and B:4 with only B in the party give (A, 1). The count is always returned as 1.
    /// </summary>
    public static (SynergyData tierGO, int count)? GetLowestPriorityTokenGlobal()
    {
        if (!ShopData.Instance || !PartyData.Instance)
            return null;

        var allTokens = ShopData.Instance.GetTokens().ToList();

        if (allTokens.Count == 0)
            return null;

        HashSet<SynergyData> partySynergies = new();
        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            if (!hero || hero.IsMaxLevel()) continue;

            foreach (var synergy in hero.HeroSynergies)
            {
                partySynergies.Add(synergy);
            }
        }

        var firstFiltered = allTokens
            .Where(t => !partySynergies.Contains(t.tierGO))
            .OrderByDescending(t => t.count)
            .FirstOrDefault();

        if (firstFiltered.tierGO != null || firstFiltered.count != 0)
            return (firstFiltered.tierGO, 1);

        var secondFiltered = allTokens
            .Where(t => partySynergies.Contains(t.tierGO))
            .OrderByDescending(t => t.count)
            .FirstOrDefault();

        if (secondFiltered.tierGO != null || secondFiltered.count != 0)
            return (secondFiltered.tierGO, 1);

        return null;
    }

    /// <summary>
    /// Same selection as GetLowestPriorityTokenGlobal, but it also passes (synergy, 1) to
    /// RemoveTokens before returning, instead of the whole entry the other methods remove.
    /// </summary>
    public static (SynergyData tierGO, int count)? GetAndRemoveLowestPriorityTokenGlobal()
    {
        if (!ShopData.Instance || !PartyData.Instance)
            return null;

        var allTokens = ShopData.Instance.GetTokens().ToList();

        if (allTokens.Count == 0)
            return null;

        HashSet<SynergyData> partySynergies = new();
        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            if (!hero || hero.IsMaxLevel()) continue;

            foreach (var synergy in hero.HeroSynergies)
            {
                partySynergies.Add(synergy);
            }
        }

        var firstFiltered = allTokens
            .Where(t => !partySynergies.Contains(t.tierGO))
            .OrderByDescending(t => t.count)
                .FirstOrDefault();

        if (firstFiltered.tierGO != null || firstFiltered.count != 0)
        {
            ShopData.Instance.RemoveTokens((firstFiltered.tierGO, 1));
            return (firstFiltered.tierGO, 1);
        }

        var secondFiltered = allTokens
            .Where(t => partySynergies.Contains(t.tierGO))
            .OrderByDescending(t => t.count)
            .FirstOrDefault();

        if (secondFiltered.tierGO != null || secondFiltered.count != 0)
        {
            ShopData.Instance.RemoveTokens((secondFiltered.tierGO, 1));
            return (secondFiltered.tierGO, 1);
        }

        return null;
    }

}
