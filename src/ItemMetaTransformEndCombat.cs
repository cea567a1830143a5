/*
 * Turns an equipped item into a different item the first time a combat ends. It marks the
 * GlassShiv attribute, then takes the item off the wielding entity and, if the hero data lists it,
 * off the hero data entity. It then rewrites the shared ItemData, equips the item again and plays
 * an effect. Awake resolves the item data and both entities, OnEnable and OnDisable attach the
 * handler to CombatSpawner's combat-end event, and Start sets triggerOnce when GlassShiv is
 * already above zero.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ItemMeta))]
public class ItemMetaTransformEndCombat : MonoBehaviour
{
    [SerializeField]
    private ItemData itemData = null;

    [SerializeField]
    private AttributeController itemAtt = null;

    [SerializeField]
    private Sprite newSprite = null;

    [SerializeField]
    private List<ItemAux> newStats = new List<ItemAux>();

    [SerializeField]
    private FXEffect effect = null;

    /// <summary>
    /// Set by Start when the item was already transformed or by the first CombatEnd; once true,
    /// later combat ends do nothing.
    /// </summary>
    private bool triggerOnce = false;

    private EntityController entityController;
    private EntityController heroDataEntity;
    private HeroDataRework heroDataRework;

    private void Awake()
    {
        itemData = GetComponent<ItemMeta>().ItemData;

        entityController = gameObject.GetComponentPlugged<EntityController>();

        var heroDataRef = entityController.GetComponent<HeroDataRef>();
        heroDataRework = heroDataRef.HeroData;
        heroDataEntity = heroDataRework.GetComponent<EntityController>();

        transform.SetParent(null);
    }

    private void OnEnable()
    {
        CombatSpawner.Instance.OnCombatEnd += CombatEnd;
    }

    private void OnDisable()
    {
        CombatSpawner.Instance.OnCombatEnd -= CombatEnd;
    }

    private void Start()
    {
        if (itemAtt.GetAttribute("GlassShiv").Value > 0)
        {
            triggerOnce = true;
        }
    }

    [ContextMenu("Combat End")]
    private void CombatEnd(Health h)
    {
        CombatEnd();
    }

    private void CombatEnd()
    {
        if (triggerOnce)
        {
            return;
        }

        triggerOnce = true;

        itemAtt.AddAttributeValue("GlassShiv", new AttributeValue(1f, 0f));

        // unequip item
        if (entityController)
        {
            itemData.EquipItem(entityController, true);
        }

        // Checked before TransformShiv rewrites itemData and reused below, so the hero data entity
        // is re-equipped only when it was unequipped here.
        var needUnequipHero = heroDataRework.GetItems().Contains(itemData);

        if (needUnequipHero)
        {
            itemData.EquipItem(heroDataEntity, true);
        }

        // Runs between the unequip and re-equip calls, so removal happens while itemData still
        // holds the old effects and the re-equip applies newStats.
        TransformShiv();

        // re-equip item
        if (entityController)
        {
            itemData.EquipItem(entityController, false);
        }
        if (needUnequipHero)
        {
            itemData.EquipItem(heroDataEntity, false);
        }

        effect.Activate(null, null, null);
    }

    public void TransformShiv()
    {
        itemData.Name = "BrokenShiv";
        itemData.Cost = 0;
        itemData.Sprite = newSprite;
        itemData.Skill = null;
        itemData.itemEffects = newStats;
    }
}
