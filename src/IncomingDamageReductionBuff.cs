/*
 * A buff that scales incoming damage by DamageFactor. Activate hooks a handler with Priority into
 * the owner's Health before-damage event and shows an icon if a sprite is set. Deactivate removes
 * the same handler. Stack ignores new instances, so the first one stays in force.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IncomingDamageReductionBuff : BuffBase
{
    public float DamageFactor = 1;
    public int Priority = 1;
    private Health health;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        health = buffController.GetComponent<Health>();
        health.OnBeforeDamageDealt += (Priority, OnBeforeDamageDealt);

        if (Sprite)
        {
            buffController.RequestBuffIcon(Id).SetUp(Sprite);
        }

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
    }

    public override void Deactivate()
    {
        // Priority is passed again here, so it should not change between Activate and Deactivate.
        health.OnBeforeDamageDealt -= (Priority, OnBeforeDamageDealt);
    }

    DamagePayload OnBeforeDamageDealt(DamagePayload payload)
    {
        // Zero or negative values pass through unchanged. For example, a value of 100 with a
        // factor of 0.7 becomes 70.
        if (payload.Value <= 0) return payload;

        payload.Value *= DamageFactor;
        return payload;
    }
}
