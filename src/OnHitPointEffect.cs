/*
 * Runs the on-hit effects of the OnHitController next to the given attribute controller. When that
 * controller has an owner, the owning controller's entity is passed as owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnHitPointEffect : EffectBase
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    private EntityController realOwner;

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        foreach (EffectBase effect in effects)
        {
            // realOwner is only set when the controller has an owner; otherwise the caller's owner
            // is used.
            if (effect != null) effect.Activate(target, realOwner ?? owner, activator);
        }
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
        OnHitController onHitController = attributeController.GetComponent<OnHitController>();
        if (onHitController.ownerOnHitController)
        {
            realOwner = onHitController.ownerOnHitController.GetComponent<EntityController>();
        }

        // This takes the resolved list itself, not a copy, so later additions to it also run here.
        effects = onHitController.GetEffects();
        foreach (EffectBase effect in effects)
        {
            if (effect != null)
            {
                effect.LoadAttributes(attributeController);
            }
        }
    }
}
