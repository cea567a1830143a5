/*
 * Heals a target by an amount computed in LoadAttributes: the base from SetValue plus each
 * AttributeValue named in scales, summed and reduced to its Value. SetValue and then
 * LoadAttributes must run before Activate. Otherwise Activate uses the last computed amount, which
 * is 0 at first.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealManualEffect : EffectBase
{
    [SerializeField]
    private List<string> scales = new List<string> { "heal" };

    private float mutableBaseValue;
    private float finalValue;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A null target or a target without Health receives no heal.
        if (!target)
        {
            return;
        }

        Health targetHealth = target.GetComponent<Health>();
        if (!targetHealth)
        {
            return;
        }

        targetHealth.TakeHeal(new DamagePayload(finalValue, owner));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        AttributeValue total = new AttributeValue(mutableBaseValue, 0f);
        // An attribute key missing from the controller is handled however GetAttribute handles it.
        scales.ForEach(x => total += attributeController.GetAttribute(x));
        finalValue = total.Value;
    }

    public void SetValue(float value)
    {
        mutableBaseValue = value;
    }
}
