using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lego skill aimed at one unit: GetTarget picks the closest enemy within range (subclasses choose
/// otherwise), and the effects hit it with this unit as owner.
/// </summary>
public class TargetClosestLegoSkill : BaseSkill
{
    [SerializeField] protected float range = 5f;
    [SerializeField] private AttributeValue recovery = new AttributeValue(1, 0);
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();

    protected EntityController entity;
    private AttributeController attributeController;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public float GetRange()
    {
        return range;
    }

    public virtual EntityController GetTarget()
    {
        return TargetSelectionHelper.GetClosestUnitInRadius(transform.position, range, out var target, entity.Team)
            ? target
            : null;
    }

    /// <summary>
    /// The cooldown is reported even when there is no target and false is returned.
    /// </summary>
    public override bool TrySkill(out float cooldown)
    {
        cooldown = attributeController ? attributeController.CalculateCooldown(recovery) : recovery.Value;

        var target = GetTarget();
        if (!target)
        {
            return false;
        }

        foreach (var effect in effects)
        {
            if (attributeController)
                effect.LoadAttributes(attributeController);
            effect.Activate(target, entity, gameObject);
        }

        OnSkillActivated?.Invoke();
        return true;
    }
}
