/*
 * Picks between two child effect lists by comparing the target's health with a threshold, either
 * as a percentage or as a current value. A target without a Health component gets neither list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FilterHPEffect : EffectBase
{
    [SerializeField] private float hp = 1;
    [SerializeField] private bool isPercentage = true;
    [SerializeField] private bool reverse = false;
    [SerializeField] private List<EffectBase> effects = new();
    [SerializeField] private List<EffectBase> effectsInactive = new();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        if (!target.TryGetComponent(out Health health)) return;

        bool result = false;
        // The comparison is strict, so a value equal to hp does not count as above it.
        if (isPercentage) result = health.GetPercentage() > hp;
        else result = health.GetCurrent() > hp;

        // The effects list runs when result differs from reverse: by default when health is above
        // hp, and with reverse set when it is at or below hp. In every other case effectsInactive
        // runs.
        if (!(reverse ^ result))
        {
            effectsInactive.ForEach(x => x.Activate(target, owner, activator));
            return;
        }
        effects.ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        effects.ForEach(x => x.LoadAttributes(attributeController));
        effectsInactive.ForEach(x => x.LoadAttributes(attributeController));
    }
}
