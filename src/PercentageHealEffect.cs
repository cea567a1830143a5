/*
 * Calls AddPercentage on the target's Health with a DamagePayload carrying percentage (0.2 by
 * default) and the owner; a missing target or Health ends the call without effect.
 */
using UnityEngine;

public class PercentageHealEffect : EffectBase
{
    [SerializeField]
    private float percentage = 0.2f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        var targetHealth = target.GetComponent<Health>();

        if (!targetHealth)
        {
            return;
        }

        targetHealth.AddPercentage(new DamagePayload(percentage, owner));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
