using UnityEngine;

/// <summary>
/// Sits on a basic item and links it to its neighbouring refine levels, each its own item prefab
/// with its own ID, so a refined item survives saves and duel cards by ID alone.
/// </summary>
public class RefineController : MonoBehaviour
{
    [SerializeField] private ItemData nextLevel;
    [SerializeField] private ItemData previousLevel;

    private ItemData itemData;

    private ItemData Item => itemData ? itemData : itemData = GetComponent<ItemData>();

    /// <summary>
    /// How many refines are left, or -1 when the item is at its last level.
    /// </summary>
    public int RefineRemaining()
    {
        int remaining = 0;
        for (ItemData level = nextLevel; level; level = level.TryGetComponent(out RefineController next) ? next.nextLevel : null)
        {
            remaining++;
        }

        return remaining == 0 ? -1 : remaining;
    }

    /// <summary>
    /// Returns the next (or, with revert, the previous) level's prefab, or null when there is none.
    /// inPlace turns this item into that level instead and returns it.
    /// </summary>
    public ItemData RefineItem(bool revert, bool inPlace)
    {
        ItemData target = revert ? previousLevel : nextLevel;
        if (!target) return null;
        if (!inPlace) return target;

        ItemData item = Item;
        item.ID = target.ID;
        item.Index = target.Index;
        item.Name = target.Name;
        item.Sprite = target.Sprite;
        item.Cost = target.Cost;
        item.Refine = target.Refine;
        item.Variant = target.Variant;
        item.itemEffects = target.itemEffects;
        item.Skill = target.Skill;

        var targetRefiner = target.GetComponent<RefineController>();
        nextLevel = targetRefiner ? targetRefiner.nextLevel : null;
        previousLevel = targetRefiner ? targetRefiner.previousLevel : null;
        return item;
    }

    /// <summary>
    /// Moves the item one level up (or down) without touching whoever wears it.
    /// </summary>
    public void IncreaseRefineLevelOnly(bool revert)
    {
        RefineItem(revert, true);
    }

    /// <summary>
    /// Dresses the entity in the next level's stats while the item itself keeps its level (the
    /// Cyclops makes it permanent with IncreaseRefineLevelOnly at combat end); revert swaps the
    /// stats back.
    /// </summary>
    public ItemData RefineAndReequip(EntityController entity, bool revert)
    {
        ItemData item = Item;
        if (!nextLevel) return item;

        ItemData from = revert ? nextLevel : item;
        ItemData to = revert ? item : nextLevel;
        from.EquipItem(entity, true);
        to.EquipItem(entity, false);
        return item;
    }
}
