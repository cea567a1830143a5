/*
 * Keeps a hero's AttributeController in step with its level, loop level, items, party position and
 * party-wide item bonuses. Awake caches sibling components and subscribes to loop-level changes.
 * Start applies armor for levels above 1, doubled in duel mode, and a duel-mode HP boost, then
 * subscribes to level and item changes. EnterParty hooks ItemManager's party-attribute event and
 * forwards to tooltipChildren. SetPosition swaps the position tag, unequipping and re-equipping
 * items around the swap. OnDestroy unhooks the ItemManager event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class TooltipAttributeOperator : MonoBehaviour, IEnterParty
{
    /// <summary>
    /// Each child gets EnterParty with the same isLoad flag whenever this object enters the party.
    /// </summary>
    public List<IEnterParty> tooltipChildren = new List<IEnterParty>();

    public ShopHero CurrentShopHero;
    public PartyHero CurrentPartyHero;

    public System.Action<PartyHero> OnPartyHeroChange;
    public System.Action<PartyHero> OnSetSold;
    public System.Action<bool> OnEnterParty;

    public bool DontLoadArmor = false;
    public bool IsLoading = false;

    private EntityController entityController;
    private AttributeController attributeController;
    private HeroDataRework heroData;

    /// <summary>
    /// -1 means no position tag has been added yet, so there is nothing to remove.
    /// </summary>
    private int currentPosition = -1;

    /// <summary>
    /// Static and shared by every instance; each entry is added in full on every loop-level change
    /// event.
    /// </summary>
    public static List<AttKeyValue> LoopStats = new()
    {
        new("armor",new(1,0)),
        new("hp",new(10,0)),
        new("ap",new(4,0)),
        new("ad",new(4,0)),
    };

    void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        heroData = gameObject.GetComponentPlugged<HeroDataRework>();  
        
        heroData.OnLoopLevelChange += OnLoopLevelChange;
    }

    void Start()
    {
        // Level 1 is treated as the base, so attribute level and bonus armor both start from Level
        // - 1.
        attributeController.SetLevel(heroData.Level - 1);

        if (!DontLoadArmor)
        {
            // For example, at level 4 this adds 3 armor, or 6 in duel mode.
            var imm = (heroData.Level - 1) * (DuelProgressManager.IsGameModeDuel ? 2 : 1);

            attributeController.AddAttributeValue("armor", new AttributeValue(imm, 0));

            if (DuelProgressManager.IsGameModeDuel)
            {
                var hpStat = attributeController.GetStartingKeyValues().Where(x => x.Key == "hp").FirstOrDefault();

                if (hpStat != null)
                {
                    var currentV = hpStat.Value;
                    var newV = new AttributeValue(currentV.Value * 1.5f, 0);
                    // Subtracts the starting value from Flat so that, with a starting HP of 100,
                    // the added value is 50 on top of the base 100.
                    newV.Flat -= currentV.Value;

                    attributeController.AddAttributeValue("hp", newV);
                }
            }
        }

        // Subscribed only after Start's initial armor, so later level-ups add armor one event at a
        // time.
        heroData.OnLevelChange += OnLevelChange;
        heroData.OnItemChange += OnItemChange;
    }

    public void EnterParty(bool isLoad = false)
    {
        if (!isLoad)
        {
            ItemManager.Instance.ReceivePartyItems(entityController, 1f);
        }

        // Removing before adding keeps a single subscription when EnterParty runs more than once.
        ItemManager.Instance.OnPartyAttributeChange -= OnPartyAttributeChange;
        ItemManager.Instance.OnPartyAttributeChange += OnPartyAttributeChange;

        foreach (IEnterParty child in tooltipChildren)
        {
            child.EnterParty(isLoad);
        }

        OnEnterParty?.Invoke(isLoad);
    }

    private void OnDestroy()
    {
        if (ItemManager.Instance != null)
            ItemManager.Instance.OnPartyAttributeChange -= OnPartyAttributeChange;
    }

    public void SetShop(ShopHero shopHero)
    {
        CurrentShopHero = shopHero;
    }

    // This method is called with the party hero the tooltip corresponds to
    // This method will remove, set, and re-add all stats.
    public void SetPosition(PartyHero partyHero)
    {
        if (!partyHero)
        {
            return;
        }

        var index = partyHero.Index;

        CurrentPartyHero = partyHero;
        CurrentShopHero = null;

        // Unequip item for this character
        if (!IsLoading)
        {
            foreach (ItemData item in heroData.GetItems())
            {
                if (item) item.EquipItem(entityController, true);
            }
        }

        // Removal uses the stored Index through the int overload, while the new tag comes from
        // myPositionSlot.
        if (currentPosition != -1)
        {
            entityController.Tags.Remove(GetPositionTag(currentPosition));
        }

        string newTag = GetPositionTag(partyHero);
        // KING maps to an empty tag, so no tag is added and currentPosition keeps its previous
        // value.
        if (newTag != "")
        {
            entityController.Tags.Add(newTag);
            currentPosition = index;
        }

        if (!IsLoading)
        {
            foreach (ItemData item in heroData.GetItems())
            {
                if (item) item.EquipItem(entityController, false);
            }
        }

        // IsLoading is a one-shot flag: it suppresses item handling for a single SetPosition call
        // and is then cleared.
        IsLoading = false;
        OnPartyHeroChange?.Invoke(partyHero);
    }

    public void SetSold(PartyHero partyHero)
    {
        OnSetSold?.Invoke(partyHero);
    }

    // With the position, get the corresponding tag to run the Add/Remove method
    private string GetPositionTag(int position)
    {
        switch (position)
        {
            case 0: return "front";
            case 1: return "left";
            case 2: return "back";
            case 3: return "right";
        }
        return "";
    }

    private string GetPositionTag(PartyHero who)
    {
        switch (who.myPositionSlot)
        {
            case PartyHero.SlotPosition.KING: return "";
            case PartyHero.SlotPosition.UP: return "front";
            case PartyHero.SlotPosition.DOWN: return "back";
            case PartyHero.SlotPosition.LEFT: return "left";
            case PartyHero.SlotPosition.RIGHT: return "right";
        }

        return "";
    }

    private void OnLevelChange(int level)
    {
        attributeController.SetLevel(level - 1);
        // Adds a fixed increment per event at the same rate as Start, 1 or 2 in duel mode, so each
        // event stands for a single level.
        attributeController.AddAttributeValue("armor", new AttributeValue(DuelProgressManager.IsGameModeDuel ? 2 : 1, 0));
    }

    private void OnLoopLevelChange(int loopLevel)
    {
        LoopStats.ForEach(x =>
        {
            attributeController.AddAttributeValue(x.Key, x.Value);
        });
    }

    private void OnItemChange(ItemData newItem, ItemData oldItem)
    {
        if (newItem)
        {
            newItem.EquipItem(entityController, false);
        }

        if (oldItem)
        {
            oldItem.EquipItem(entityController, true);
        }
    }

    /// <summary>
    /// The removing flag from ItemManager decides whether the party bonus is taken off or put on
    /// this hero.
    /// </summary>
    private void OnPartyAttributeChange(string key, AttributeValue value, bool removing)
    {
        if (removing)
        {
            attributeController.RemoveAttributeValue(key, value);
        }
        else
        {
            attributeController.AddAttributeValue(key, value);
        }
    }
}
