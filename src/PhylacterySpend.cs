/*
 * Draws up to drainRate charge from the phylactery each activation and adds it to the target's orb
 * as a stack.
 */
using UnityEngine;

public class PhylacterySpend : EffectBase
{
    [SerializeField] private float drainRate = 5;
    private PhylacteryCharge phylacteryCharge;

    private void Awake()
    {
        phylacteryCharge = gameObject.GetComponentPlugged<PhylacteryCharge>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        // Charge is drawn before the buff lookup, so it is spent even when no orb buff is found or
        // the orb is already full.
        float charge = phylacteryCharge.TryGetCharge(drainRate);

        if (charge <= 0) return;
        
        BuffController buffController = target.GetComponent<BuffController>();

        if (buffController && buffController.TryGetBuff(LichOrbBuff.ID, out BuffBase buff))
        {
            ((LichOrbBuff) buff).StackOrb(charge);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
