/*
 * Calls Die on the target's Health when the target is present, and has no attributes to load.
 */
using UnityEngine;

public class InstantKillEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }
        target.GetComponent<Health>()?.Die();
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
