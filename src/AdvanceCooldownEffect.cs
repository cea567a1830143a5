/*
 * Advances the cooldown of a serialized CooldownLegoSkill by advanceCooldown seconds on each
 * activation, ignoring target, owner and activator.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AdvanceCooldownEffect : EffectBase
{
    [SerializeField]
    private float advanceCooldown = 1f;

    [SerializeField]
    private CooldownLegoSkill cooldownLegoSkill;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Without a linked skill the activation does nothing.
        if (!cooldownLegoSkill)
            return;

        cooldownLegoSkill.AdvanceCooldown(advanceCooldown);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
