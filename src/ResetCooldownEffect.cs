/*
 * Either resets the cooldown of a linked CooldownLegoSkill or puts it into a cooldown of
 * setCooldown seconds.
 */
using UnityEngine;

public class ResetCooldownEffect : EffectBase
{
    [SerializeField]
    private float setCooldown = -1f;

    [SerializeField]
    private CooldownLegoSkill cooldownSkill;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!cooldownSkill)
            return;

        // A negative setCooldown (default -1) selects the reset, and zero or more enters that
        // cooldown.
        if (setCooldown < 0f)
            cooldownSkill.ForceResetCooldown();
        else
            cooldownSkill.EnterCooldown(setCooldown);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
