/*
 * Gates a list of effects on phylactery charge and on the target's orb. If the charge is empty, or
 * the target lacks a LichOrbBuff that can still take stacks, it breaks the linked life drain leash
 * and runs no effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhylacteryFilterEffect : EffectBase
{
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();
    [SerializeField] private LifeDrainEffect lifeDrainEffect;
    private PhylacteryCharge phylacteryCharge;

    private void Awake()
    {
        phylacteryCharge = gameObject.GetComponentPlugged<PhylacteryCharge>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        
        if (phylacteryCharge.GetCurrentCharge() <= 0)
        {
            BreakLeash();
            return;
        }

        // The target stays valid unless it carries a LichOrbBuff with room for more stacks; only
        // in that case do the effects run.
        bool targetValid = true;
        BuffController buffController = target.GetComponent<BuffController>();
        if (buffController && buffController.TryGetBuff(LichOrbBuff.ID, out BuffBase buff) &&
            ((LichOrbBuff) buff).CanStackOrb()) targetValid = false;

        if (targetValid)
        {
            BreakLeash();
            return;
        }

        effects.ForEach(x => x.Activate(target, owner, activator));
    }

    private void BreakLeash()
    {
        if (lifeDrainEffect)
        {
            lifeDrainEffect.BreakLeash();
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        effects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
