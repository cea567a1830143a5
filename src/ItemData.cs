using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An item prefab listed in ItemManager.itemList (ID is its index there); the party owns
/// instantiated copies kept under BagData.ItemHolder. Equipping adds the item's stats to a hero:
/// solo stats to the hero's own attributes, party stats to ItemManager's party totals.
/// </summary>
public class ItemData : MonoBehaviour
{
    public string ID;
    public int Index;
    public string Name;
    public Sprite Sprite;
    public int Cost;
    /// <summary>
    /// "common", "rare", "epic", "legendary", "unique" or "consumable".
    /// </summary>
    public string Rarity = "common";
    public int Refine;
    public int Variant;
    public TextAsset DataText;
    [TextArea(1, 10)] public string DescriptionText;

    public List<ItemAux> itemEffects = new List<ItemAux>();
    /// <summary>
    /// Inactive skill object; whoever spawns the hero instantiates it under the unit and activates it.
    /// </summary>
    public GameObject Skill;
    public ItemData DuelOverride;

    public bool IsBasic;
    public bool IsConsumable;
    public bool IsBasicConsumable;
    public bool IsDecoration;
    public bool Removed;
    public bool Locked;
    public bool DuelBanned;
    public bool DuelOnly;
    public bool HideInCompendium;
    public int PriorityInCompendium;

    public bool IsFromShop;
    public bool AlertStarted;

    public bool HasDuelOverride => DuelOverride != null;

    public string GetRarity() => Rarity;

    public int GetSellValue() => Mathf.CeilToInt(Cost / 2f);

    public GameObject GetSkill()
    {
        if (Skill && Skill.TryGetComponent(out ItemMeta meta))
        {
            meta.ItemData = this;
        }

        return Skill;
    }

    /// <summary>
    /// Items without a RefineController can never be refined, so they count as max level.
    /// </summary>
    public bool IsMaxLevel()
    {
        return !TryGetComponent(out RefineController refiner) || refiner.RefineRemaining() < 0;
    }

    /// <summary>
    /// Adds (or with unequip removes) the stats whose restrictions the entity meets. Party stats
    /// are only registered from the party's hero data: a combat copy (one with a HeroDataRef)
    /// already received the party totals when it was spawned.
    /// </summary>
    public void EquipItem(EntityController entity, bool unequip)
    {
        if (!entity) return;
        var attributes = entity.GetComponent<AttributeController>();
        bool isCombatCopy = entity.GetComponent<HeroDataRef>();

        foreach (ItemAux effect in itemEffects.Where(x => AppliesTo(x, entity)))
        {
            if (effect.Group == ItemGroupType.Party)
            {
                if (isCombatCopy) continue;
                if (unequip) ItemManager.Instance.RemovePartyAttributeItem(effect.Attribute.Key, effect.Attribute.Value);
                else ItemManager.Instance.RegisterPartyAttributeItem(effect.Attribute.Key, effect.Attribute.Value);
            }
            else if (attributes)
            {
                if (unequip) attributes.RemoveAttributeValue(effect.Attribute.Key, effect.Attribute.Value);
                else attributes.AddAttributeValue(effect.Attribute.Key, effect.Attribute.Value);
            }
        }
    }

    /// <summary>
    /// Duel units are built once: solo stats go straight to the unit and the party stats are
    /// returned for the duel's party totals.
    /// </summary>
    public List<AttKeyValue> EquipItemDuel(EntityController entity)
    {
        var attributes = entity.GetComponent<AttributeController>();
        foreach (ItemAux effect in itemEffects.Where(x => x.Group == ItemGroupType.Solo && AppliesTo(x, entity)))
        {
            attributes.AddAttributeValue(effect.Attribute.Key, effect.Attribute.Value);
        }

        return GetPartyStats(entity);
    }

    /// <summary>
    /// The Cyclops forges one basic item each fight: in a duel its next refine level is equipped
    /// instead.
    /// </summary>
    public List<AttKeyValue> EquipItemDuelCyclops(EntityController entity)
    {
        ItemData refined = TryGetComponent(out RefineController refiner) ? refiner.RefineItem(false, false) : null;
        return (refined ? refined : this).EquipItemDuel(entity);
    }

    public List<AttKeyValue> GetPartyStats(EntityController entity)
    {
        return itemEffects
            .Where(x => x.Group == ItemGroupType.Party && AppliesTo(x, entity))
            .Select(x => new AttKeyValue(x.Attribute))
            .ToList();
    }

    private static bool AppliesTo(ItemAux effect, EntityController entity)
    {
        return effect.Restrictions == null || effect.Restrictions.Count == 0 || effect.Restrictions.Any(tag => entity.IsOfTag(tag));
    }
}
