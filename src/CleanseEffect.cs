/*
 * An effect that strips the target's team-foreign buffs through BuffController.Cleanse; it has no
 * attributes to load.
 */
using UnityEngine;

public class CleanseEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A missing or destroyed target ends the effect.
        if (!target) return;

        var buffController = target.gameObject.GetComponentPlugged<BuffController>();
        if (buffController) buffController.Cleanse();
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
