/*
 * Bundles several effects into one: activation and attribute loading pass to each listed effect in
 * list order with unchanged arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipleEffectsLego : EffectBase
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        foreach (EffectBase effect in effects)
        {
            effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        foreach (EffectBase effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }
    }
}
