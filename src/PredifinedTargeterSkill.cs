/*
 * A skill that aims only at one preset entity. TrySkill fails when that entity is missing or lies
 * beyond range. Otherwise it loads attributes into each effect and activates it, with this
 * object's entity as owner and activator, and reports zero cooldown. OverrideTarget swaps the
 * preset entity.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PredifinedTargeterSkill : BaseSkill
{
    /// <summary>
    /// A range of zero or less turns off the distance check.
    /// </summary>
    [SerializeField]
    private float range = -1f;

    [SerializeField]
    private EntityController predifinedEntity;

    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    private EntityController entity;
    private AttributeController attributeController;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0;
        if (!predifinedEntity)
            return false;

        if (range > 0f && Vector2.Distance(transform.position, predifinedEntity.transform.position) > range)
            return false;

        foreach (var effect in effects)
        {
            // Attributes are reloaded right before each activation, so every effect uses the
            // values current at cast time.
            effect.LoadAttributes(attributeController);
            effect.Activate(predifinedEntity, entity, entity?.gameObject);
        }
        
        return true;
    }

    public void OverrideTarget(EntityController newEntity)
        => predifinedEntity = newEntity;
}
