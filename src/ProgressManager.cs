/*
 * Keeps a persistent singleton that adds up damage dealt, damage taken and healing, both per party
 * slot and as totals. The team-1 figures and those for every other team are held in separate lists
 * and totals. While enabled it listens to Health's global damage and heal events. StartLevel
 * assigns the current party's heroes to the team-1 slots, and EndLevel zeroes everything.
 * GetMVPList ranks heroes by their combined figures. The object also holds values kept across
 * scene loads: the last party sprites, boss fight duration and an unlock animation flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProgressManager : MonoBehaviour
{
    public float totalDamageDelt;
    public float totalDamageTaken;
    public float totalHeal;
    public List<HeroPermanence> partyData;

    public float duelTotalDamageDelt;
    public float duelTotalDamageTaken;
    public float duelTotalHeal;
    public List<HeroPermanence> duelPartyData;

    public int lastTrophyTo = -1;

    public List<Sprite> lastPartySprites;
    public bool playUnlockAnimation = false;
    public float bossFightDuration = 0f;


    public static ProgressManager Instance;
    public void Awake()
    {
        // A duplicate destroys its whole GameObject. The surviving instance persists across scene
        // loads and starts with five zeroed slots in each list.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        ClearPartyData();
        totalDamageDelt = 0;
        totalDamageTaken = 0;
        totalHeal = 0;
        duelTotalDamageDelt = 0;
        duelTotalDamageTaken = 0;
        duelTotalHeal = 0;
    }
    private void OnEnable()
    {
        // Both damage handlers hang off the same before-damage event. One credits the target's
        // slot with damage taken, the other credits the owner's slot with damage dealt.
        Health.GlobalDamageBefore += DamageTakenAddValue;
        Health.GlobalDamageBefore += DamageDeltAddValue;
        // Healing is counted on the after-heal event, using the same payload type as damage.
        Health.GlobalHealAfter += HealTotalAddValue;

    }
    private void OnDisable()
    {
        Health.GlobalDamageBefore -= DamageTakenAddValue;
        Health.GlobalDamageBefore -= DamageDeltAddValue;
        Health.GlobalHealAfter -= HealTotalAddValue;

    }

    private void ClearPartyData()
    {
        // Both lists are rebuilt with exactly five zeroed entries and no hero, so party positions
        // used as indices must be 0 to 4.
        partyData.Clear();
        duelPartyData.Clear();
        for (int i = 0; i < 5; i++)
        {
            partyData.Add(new HeroPermanence() { damageDelt = 0, damageTaken = 0, totalHeal = 0 });

            duelPartyData.Add(new HeroPermanence() { damageDelt = 0, damageTaken = 0, totalHeal = 0 });
        }
    }

    public void StartLevel()
    {
        // Only team-1 slots are filled, one per non-null hero at the same index. Null party slots
        // keep their previous entry, and duel slots are not touched.
        for (int i = 0; i < PartyData.Instance.HeroesRework.Count; i++)
        {
            HeroDataRework hero = PartyData.Instance.HeroesRework[i];

            if (hero == null)
                continue;

            HeroPermanence permanence = new HeroPermanence()
            {
                hero = hero,
                damageDelt = 0,
                damageTaken = 0,
                totalHeal = 0,
            };
            partyData[i] = permanence;
        }
    }

    public void DamageDeltAddValue(DamagePayload payload)
    {
        // Payloads with owner position -1 are ignored entirely, including the achievement
        // notification.
        if (payload.OwnerPosition == -1)
        return;

        AchievementManager.OnDamageDealt?.Invoke(payload.Value);

        DamageDeltAddValue(payload.OwnerPosition, payload.OwnerTeam, payload.Value);
    }

    public void DamageDeltAddValue(int index, int team, float value)
    {
        if (index == -1)
            return;

        // Team 1 writes to partyData, and any other team value writes to duelPartyData and the
        // duel totals.
        var currentPermanence = team == 1 ? partyData : duelPartyData;

        HeroPermanence currentPartyData = currentPermanence[index];
        currentPartyData.damageDelt += value;
        // Storing the updated entry back keeps the slot correct whether HeroPermanence is a value
        // type or a reference type.
        currentPermanence[index] = currentPartyData;

        if (team == 1)
        {
            totalDamageDelt += value;

        }
        else
        {
            duelTotalDamageDelt += value;
        }
    }

    public void DamageTakenAddValue(DamagePayload payload)
    {
        // Damage taken is credited to the payload's target, using its party position and
        // OriginalTeam rather than the payload's owner fields.
        EntityController attacker = payload.Target;
        if (!attacker || attacker.GetPartyDataPosition() == -1)
        return;

        DamageTakenAddValue(attacker.GetPartyDataPosition(), attacker.OriginalTeam, payload.Value); ;
    }

    public void DamageTakenAddValue(int index, int team, float value)
    {
        if (index == -1)
            return;

        var currentPermanence = team == 1 ? partyData : duelPartyData;

        HeroPermanence currentPartyData = currentPermanence[index];
        currentPartyData.damageTaken += value;
        currentPermanence[index] = currentPartyData;
        if (team == 1)
        {
            totalDamageTaken += value;
        }
        else
        {
            duelTotalDamageTaken += value;
        }

    }

    public void HealTotalAddValue(DamagePayload payload)
    {
        if (payload.OwnerPosition == -1)
        return;

        HealTotalAddValue(payload.OwnerPosition, payload.OwnerTeam, payload.Value);
    }

    public void HealTotalAddValue(int index, int team, float value)
    {
        if (index == -1)
            return;

        var currentPermanence = team == 1 ? partyData : duelPartyData;

        HeroPermanence currentPartyData = currentPermanence[index];
        currentPartyData.totalHeal += value;
        currentPermanence[index] = currentPartyData;

        if (team == 1)
        {
            totalHeal += value;

        }
        else
        {
            duelTotalHeal += value;
        }
    }
    public void RecalculateDamageBars()
    {
        // Rebuilds all six totals from the slot lists. For example, team-1 dealt values of 10, 0
        // and 25 give totalDamageDelt 35.
        totalDamageDelt = 0;
        totalDamageTaken = 0;
        totalHeal = 0;

        duelTotalDamageDelt = 0;
        duelTotalDamageTaken = 0;
        duelTotalHeal = 0;

        foreach (var currentPartyData in partyData)
        {
            totalDamageDelt += currentPartyData.damageDelt;
            totalDamageTaken += currentPartyData.damageTaken;
            totalHeal += currentPartyData.totalHeal;
        }

        foreach (var currentPartyData in duelPartyData)
        {
            duelTotalDamageDelt += currentPartyData.damageDelt;
            duelTotalDamageTaken += currentPartyData.damageTaken;
            duelTotalHeal += currentPartyData.totalHeal;
        }
    }
    public void EndLevel()
    {
        // Clears the slots, including their hero references, and zeroes the totals. The sprites,
        // boss duration, unlock flag and lastTrophyTo are left unchanged.
        ClearPartyData();

        totalDamageDelt = 0;
        totalDamageTaken = 0;
        totalHeal = 0;

        duelTotalDamageDelt = 0;
        duelTotalDamageTaken = 0;
        duelTotalHeal = 0;
    }

    public void SaveLastHeroesSprites()
    {
        lastPartySprites.Clear();

        // Adds one entry per party slot, with null for empty slots, so sprite indices match party
        // positions.
        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            lastPartySprites.Add(hero?.Sprite);
        }
    }

    public void SaveBossFightDuration(float _duration)
    {
        bossFightDuration = _duration;
    }

    // Most valuable players logic

    public List<HeroDataRework> GetMVPList()
    {
        // Scores each team-1 slot that has a hero as dealt plus taken plus healed; for example,
        // 100, 40 and 20 score 160. Heroes are returned highest score first.
        List<(HeroDataRework, float)> damageDict = new List<(HeroDataRework, float)>();

        foreach (var item in partyData)
        {
            if (!item.hero)
                continue;

            float damageSum = item.damageDelt + item.damageTaken + item.totalHeal;

            damageDict.Add((item.hero, damageSum));
        }

        return damageDict.OrderByDescending(x => x.Item2).Select(x => x.Item1).ToList();
    }
    
    public List<HeroDataRework> GetHeroList()
    {
        // Returns the heroes of the filled team-1 slots in slot order, without ranking.
        return partyData.Where(x => x.hero != null).Select(x => x.hero).ToList();
    }
}
