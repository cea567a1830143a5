/*
 * Drains a fraction of the target's health into the caster's LichOrb buff and then runs
 * onDrainEffects on the same target. It does nothing when there is no target, no LichOrb buff, or
 * the orb cannot stack. LoadAttributes only forwards to the drain effects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LichHPLossEffect : EffectBase
{
    [SerializeField]
    private float hpLoss = 0.05f;

    [SerializeField]
    private float conversionRate = 1;

    [SerializeField]
    private List<EffectBase> onDrainEffects = new();

    private BuffController buffController;

    private void Awake()
    {
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        if(!buffController.TryGetBuff("LichOrb", out var buff))
        {
            return;
        }

        LichOrbBuff lichOrbBuff = buff as LichOrbBuff;

        if (!lichOrbBuff.CanStackOrb())
        {
            return;
        }

        Health targetHealth = target.GetComponent<Health>();

        // Removes hpLoss as a fraction of health, which cannot kill.
        targetHealth.RemovePercentage(new(hpLoss) { IsLethal = false });

        //Conversion
        float stackQuantity = Mathf.Max(1f, targetHealth.GetMax() * hpLoss * conversionRate);

        // The stack amount is max health × hpLoss × conversionRate, with a floor of 1. Max 400 at
        // 0.05 and rate 1 gives 20; max 10 gives 0.5, raised to 1.
        lichOrbBuff.StackOrb(stackQuantity);

        //Drain Effects
        onDrainEffects.ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        onDrainEffects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
