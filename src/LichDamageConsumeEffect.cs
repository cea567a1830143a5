/*
 * On activation, consumes the orb stored in the LichOrb buff and writes the returned damage into
 * the linked DamageManualEffect. It does nothing when no effect is linked or the buff is missing.
 */
using UnityEngine;

public class LichDamageConsumeEffect : EffectBase
{
    [SerializeField]
    private DamageManualEffect damageEffect;

    private BuffController buffController;

    private void Awake()
    {
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!damageEffect)
        {
            return;
        }

        if (!buffController.TryGetBuff("LichOrb", out var buff))
        {
            return;
        }

        // The cast assumes the "LichOrb" buff is a LichOrbBuff.
        float damage = (buff as LichOrbBuff).ConsumeOrb();

        // SetDamage only changes the base; the value reaches actual damage when that effect next
        // runs LoadAttributes.
        damageEffect.SetDamage(damage);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {

    }
}
