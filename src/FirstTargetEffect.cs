/*
 * Routes activations by order. The first firstTargets activations that have a target run
 * firstEffects, and all later ones run otherEffects. Attribute loading is passed on to both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstTargetEffect : EffectBase
{
    [SerializeField]
    private int firstTargets = 1;

    [SerializeField]
    private List<EffectBase> firstEffects;

    [SerializeField]
    private List<EffectBase> otherEffects;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A null target returns here before the counter is touched, so it uses up none of the
        // first-target count.
        if (!target)
            return;

        if (firstTargets > 0)
        {
            // The counter is only decremented, so with 2 the third target onward always gets
            // otherEffects.
            firstTargets--;
            foreach (var effect in firstEffects)
                effect.Activate(target, owner, activator);
        }
        else
        {
            foreach (var effect in otherEffects)
                effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        foreach (var effect in firstEffects)
            effect.LoadAttributes(attributeController);

        foreach (var effect in otherEffects)
            effect.LoadAttributes(attributeController);
    }
}
