/*
 * Converts a stack attribute into permanent gains: each time the scavangeKey value reaches
 * conversionRate, that many stacks are spent and one gainedAttValue is added to both ad and ap. It
 * also absorbs a share of the stats of allied heroes that die. A counter buff shows the stack
 * count. At combat end, the stack value and conversion gains are written into the hero's save-data
 * attributes.
 */
using UnityEngine;

public class ScavangerConverter : MonoBehaviour
{
    [SerializeField]
    private string scavangeKey = "scavangeStack";

    [SerializeField]
    private Sprite buffSprite = null;

    [SerializeField]
    private float conversionRate = 5f;

    [SerializeField]
    private float statStealConversion = 25f;

    [SerializeField]
    private AttributeValue gainedAttValue = new AttributeValue(0.1f);

    private EntityController entityController;
    private AttributeController attributeController;
    private AttributeController attributeSaveData;
    private BuffController buffController;

    private HeroDataRef heroDataRef;

    private GenericCounterBuff counterRef;

    private int triggersThisRound;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();

        // The scavenger tag marks an entity that already has a converter; a second converter
        // removes only itself.
        if (entityController.IsOfTag("scavenger"))
        {
            Destroy(this);
            return;
        }

        entityController.Tags.Add("scavenger");

        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();

        heroDataRef = gameObject.GetComponentPlugged<HeroDataRef>();

        // Without save support attributeSaveData stays null, and each save call in SaveStats does
        // nothing through the ?. operator.
        if (heroDataRef.CanSaveData == false)
        {
            return;
        }

        attributeSaveData = heroDataRef.HeroData.GetComponent<AttributeController>();
    }

    private void Start()
    {
        // In duel mode no counter buff is made and counterRef stays null, which the ?. calls in
        // OnAttChange allow for.
        if (DuelProgressManager.IsGameModeDuel)
        {
            return;
        }

        var scavengeStack = attributeController.GetAttribute(scavangeKey);

        counterRef = new GenericCounterBuff((int)scavengeStack.Flat, scavangeKey, buffSprite)
        {
            RemoveOnZero = false
        };

        buffController.ReceiveBuff(counterRef, entityController);
    }

    private void OnEnable()
    {
        DeathTriggerManager.Instance.OnEntityDie += AbsorbStats;
        CombatSpawner.Instance.OnCombatEnd += SaveStats;

        // Guarded because Awake can return before attributeController is assigned.
        if (attributeController)
        {
            attributeController.OnAttributeChange += OnAttChange;
        }
    }

    private void OnDisable()
    {
        DeathTriggerManager.Instance.OnEntityDie -= AbsorbStats;

        if (attributeController)
        {
            attributeController.OnAttributeChange -= OnAttChange;
        }

        CombatSpawner.Instance.OnCombatEnd -= SaveStats;
    }

    private void OnAttChange(string attKey)
    {
        if (attKey != scavangeKey)
        {
            return;
        }

        var value = attributeController.GetAttribute(scavangeKey);

        if (value.Flat < conversionRate)
        {
            counterRef?.SetValue((int)value.Flat);
            return;
        }

        // For example, a stack of 7 with the default rate 5 becomes 2, the counter shows 2, and ad
        // and ap each gain one gainedAttValue.
        value.Flat -= conversionRate;

        counterRef?.SetValue((int)value.Flat, true);

        triggersThisRound++;

        attributeController.SetAttribute(scavangeKey, value);

        attributeController.AddAttributeValue("ad", gainedAttValue);
        attributeController.AddAttributeValue("ap", gainedAttValue);
    }

    private bool oneTriggerFlag;

    /// <summary>
    /// oneTriggerFlag is never cleared, so only the first combat end seen by this component is
    /// saved.
    /// </summary>
    private void SaveStats()
    {
        if (oneTriggerFlag)
        {
            return;
        }
        oneTriggerFlag = true;

        var hp = attributeController.GetAttribute(scavangeKey);

        attributeSaveData?.SetAttribute(scavangeKey, hp);

        // Replays the conversions counted in OnAttChange; gains from AbsorbStats are not part of
        // this replay.
        for (var i = 0; i < triggersThisRound; i++)
        {
            attributeSaveData?.AddAttributeValue("ad", gainedAttValue);
            attributeSaveData?.AddAttributeValue("ap", gainedAttValue);
        }
    }

    private void AbsorbStats(EntityController dyingEntity)
    {
        if (dyingEntity == entityController)
        {
            return;
        }

        // Only deaths of other hero-tagged entities on the same team feed the converter.
        if (dyingEntity.Team != entityController.Team || !dyingEntity.IsOfTag("hero"))
        {
            return;
        }

        var dyingAttController = dyingEntity.GetComponent<AttributeController>();

        // With the default 25, a dying ally with ad 40 gives 40 × 25 / 100 = 10 ad.
        var adGain = dyingAttController.GetAttribute("ad").Value * statStealConversion / 100;
        var apGain = dyingAttController.GetAttribute("ap").Value * statStealConversion / 100;

        attributeController.AddAttributeValue("ad", adGain);
        attributeController.AddAttributeValue("ap", apGain);
    }
}
