/*
 * Makes the target take zero damage by adding a handler with priority 8 to its Health
 * before-damage pipeline.
 */
using UnityEngine;

public class GiftOfImmortalityEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }
        Health health = target.GetComponent<Health>();
        
        // A handler is added on every activation, and this class never removes it.
        health.OnBeforeDamageDealt += (8, payload =>
        {
            payload.Value = 0f;
            return payload;
        });

    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
