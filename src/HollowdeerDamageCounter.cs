/*
 * Turns an enemy into a damage meter: incoming damage is counted as points instead of lowering
 * health, and the points climb through colored tiers on the casting bar until they reach a reward
 * threshold. Awake sizes the threshold and hooks both Health pre-damage callbacks, and both feed
 * OnDamageTaken, which advances tiers, updates the meter and zeroes the payload. Filling the meter
 * or dying runs Completed once, and it sets finished so later damage counts for nothing. On death
 * the entity grants an item chosen by the tier reached, or in duels a present tagged with that
 * tier.
 */
using System.Collections.Generic;
using FM.FloatingText;
using UnityEngine;

public class HollowdeerDamageCounter : MonoBehaviour
{
    [SerializeField] private List<ItemData> decorationRefs = new List<ItemData>();
    [SerializeField] BaseSkill autoDeleteSkill;
    [SerializeField] private EffectBase audioEffect;
    [SerializeField] private ItemData duelPresent;
    /// <summary>
    /// Set to 1 by Completed; OnDeath reads 0 as the meter never having completed.
    /// </summary>
    public int Status { get; set; } = 0;

    /// <summary>
    /// Only a base value: Awake replaces or extends it before any damage can arrive.
    /// </summary>
    private float maxRewardDamage = 30f;
    private float rewardDamagePerLayer = 20f;
    
    private float rewardDamageDuels = 500f;

    /// <summary>
    /// Number of equal steps the threshold is split into; currentTier can end one above this.
    /// </summary>
    private int maxTiers = 4;

    private Health health;
    private EntityController entityController;
    private CastingBar castingBar;


    private float totalDamageTaken;
    /// <summary>
    /// Point total at which the next tier starts; it begins at 0, so the first counted hit always
    /// enters tier 0.
    /// </summary>
    private float nextTier;
    private int currentTier;
    private bool finished;
    private Color currentTierColor = Color.yellow;

    private void Awake()
    {
        // Duels use a flat 500; otherwise the threshold grows with the map layer and doubles per
        // layer past 5. Example: layer 3 gives 30 + 20*3 = 90, and layer 6 gives 30 + 20*6*2 =
        // 270.
        if (DuelProgressManager.IsGameModeDuel)
            maxRewardDamage = rewardDamageDuels;
        else
            maxRewardDamage += rewardDamagePerLayer * MapGlobalInfo.actualLayer *
                               (MapGlobalInfo.actualLayer > 5 ? 2 : 1);


        entityController = gameObject.GetComponentPlugged<EntityController>();
        health = gameObject.GetComponentPlugged<Health>();
        castingBar = gameObject.GetComponentPlugged<CastingBar>();

        // Both handlers return the payload with Value set to 0 after counting it, so hits add
        // points without lowering health.
        health.OnBeforeDamageDealt += OnDamageTaken;
        health.OnBeforeDamagePercentDealt += OnPercentDamageTaken;
        health.OnDiedEvent += OnDeath;
    }

    private void UpdateMeter()
    {
        // Reaching the threshold completes the meter instead of setting its fill; below it the bar
        // shows the fraction, so 45 of 90 is 0.5.
        if (totalDamageTaken >= maxRewardDamage)
        {
            Completed();
            return;
        }

        castingBar.SetValue(totalDamageTaken / maxRewardDamage);
    }


    private DamagePayload OnPercentDamageTaken(DamagePayload payload)
    {
        // Negative values pass through unchanged and are not counted.
        if (payload.Value < 0) return payload;

        if (finished)
        {
            payload.Value = 0;
            return payload;
        }
        
        // Turns the fraction into points, using current health when the payload is tagged
        // "current" and maximum health otherwise. Example: 0.1 against a maximum of 200 becomes
        // 20, which then goes through the normal counting path.
        var dmgToTake = payload.Tags.Contains("current")
            ? health.GetCurrent()
            : health.GetMax();
        
        dmgToTake *= payload.Value;
        
        payload.Value = dmgToTake;

        return OnDamageTaken(payload);
    }
    
    private DamagePayload OnDamageTaken(DamagePayload payload)
    {
        if (payload.Value < 0)
        {
            return payload;
        }

        if (finished)
        {
            payload.Value = 0;
            return payload;
        }

        // There is no cap, so the total can run past the threshold; the floating text still shows
        // this hit's full value.
        totalDamageTaken += payload.Value;

        if (totalDamageTaken >= nextTier)
        {
            // Each pass raises the boundary by one floored step, recolors the bar for the tier
            // being entered and plays the sound, so one big hit can climb several tiers. Example
            // with threshold 90 (step 22): a first hit of 50 passes 0, 22 and 44 and stops at 66,
            // leaving currentTier 3 and the epic color. The tier cap ends the loop at currentTier
            // 5 even if the total passes every boundary.
            while (totalDamageTaken >= nextTier  && currentTier <= maxTiers)
            {
                nextTier += Mathf.Floor(maxRewardDamage / maxTiers);

                currentTierColor = currentTier switch
                {
                    0 => ColorManager.Instance.GetKeyColor("common"),
                    1 => ColorManager.Instance.GetKeyColor("rare"),
                    2 => ColorManager.Instance.GetKeyColor("epic"),
                    3 => ColorManager.Instance.GetKeyColor("legendary"),
                    4 => ColorManager.Instance.GetKeyColor("unique"),
                    _ => Color.black
                };

                castingBar.SetColor(currentTierColor);
                currentTier++;

                audioEffect.Activate(entityController, entityController, gameObject);
            }
        }

        UpdateMeter();

        DamageNumbers(payload.Value);
        // Zeroing here is what keeps the entity's health untouched.
        payload.Value = 0;

        return payload;
    }

    private void DamageNumbers(float damage)
    {
        var floatingTextInfo = new FloatingTextInfo()
        {
            Color = currentTierColor,
            Lifetime = 4,
            Speed = 2,
            Size = 5,
            Text = "+" + Mathf.Floor(damage) + " points",
            Position = transform.position
        };

        // The text is built either way, but it only spawns when the damage-number option is on.
        if (GlobalOptions.DamageNumbers)
            FMFloatingTextSpawner.Instance.Spawn(floatingTextInfo, true);
    }

    private void Completed()
    {
        // Setting Status and finished first means OnDeath does not complete a second time, and
        // later hits count nothing.
        Status = 1;
        castingBar.SetValue(1);
        finished = true;
        entityController.Type = EntityType.NoType;
        // Forces the top tier when the meter is full so the reward matches a full meter.
        if (totalDamageTaken >= maxRewardDamage)
            currentTier = maxTiers + 1;
        currentTierColor = ColorManager.Instance.GetKeyColor("unique");
        var floatingTextInfo = new FloatingTextInfo()
        {
            Color = currentTierColor, 
            Lifetime = 4, 
            Speed = 1.2f,
            Size = 10,
            Text = "Full Prize!",
            Position = transform.position + Vector3.down
        };
        FMFloatingTextSpawner.Instance.Spawn(floatingTextInfo, false);
        // The skill is only tried when one is assigned; its out result is discarded.
        autoDeleteSkill?.TrySkill(out var _f);
    }

    private void OnDeath(Health health)
    {
        // A death before the meter fills still runs Completed, but the tier stays where it was
        // reached because the total is below the threshold.
        if (Status == 0)
        {
            Completed();
        }

        if (DuelProgressManager.IsGameModeDuel)
        {
            DeathRewardDuel();
        }
        else
        {
            DeathRewardNormal();
        }
        
        //concluding krampus quest
        QuestManager.OnGeneric?.Invoke(new QuestGenericPayload()
        {
            EventID = "damageKrampus", ProgressValue = (int)totalDamageTaken
        });
    }

    private void DeathRewardNormal()
    {
        // Tiers 0 and 1 share the first decoration, and each later tier moves one entry up. Tier 5
        // (a full meter) or anything above gets the fifth entry.
        var itemToSpaw = currentTier switch
        {
            0 => decorationRefs.SafeIndex(0), //special cases
            1 => decorationRefs.SafeIndex(0),
            2 => decorationRefs.SafeIndex(1),
            3 => decorationRefs.SafeIndex(2),
            4 => decorationRefs.SafeIndex(3),
            5 => decorationRefs.SafeIndex(4),
            _ => decorationRefs.SafeIndex(4)
        };
        var itemToSpawn = Instantiate(itemToSpaw, BagData.Instance.ItemHolder);
        BagData.Instance.GainReward(itemToSpawn);
        
    }
    
    private void DeathRewardDuel()
    {
        var itemToSpawn = Instantiate(duelPresent, BagData.Instance.ItemHolder);
        // The tier is written onto the present only if it carries an AttributeController; the
        // reward is granted either way.
        var attributeController = itemToSpawn.GetComponent<AttributeController>();

        if (attributeController)
        {
            attributeController.AddAttributeValue("tier", currentTier);
        }
        
        BagData.Instance.GainReward(itemToSpawn);
    }
}
