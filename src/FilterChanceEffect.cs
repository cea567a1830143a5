/*
 * Runs effects with probability chance and effectsFail otherwise. Both lists are loaded, so either
 * is ready whichever way the roll goes.
 */
using System.Collections.Generic;
using UnityEngine;

public class FilterChanceEffect : EffectBase
{
    [SerializeField] private float chance = 1;
    [SerializeField] private List<EffectBase> effects = new();
    [SerializeField] private List<EffectBase> effectsFail = new();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Random.value lies in [0, 1], so chance 1 always passes. Chance 0.3 passes on rolls up to
        // 0.3, and chance 0 passes only on an exact 0 roll.
        if (Random.value > chance)
        {
            effectsFail.ForEach(x => x.Activate(target, owner, activator));
            return;
        }
        effects.ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        effects.ForEach(x => x.LoadAttributes(attributeController));
        effectsFail.ForEach(x => x.LoadAttributes(attributeController));
    }
}
