/*
 * An effect that gives charges back to a linked limited-charges skill when activated.
 */
using UnityEngine;

public class LimitedChargesRechargeEffect : EffectBase
{
    [SerializeField]
    private int rechargeValue = 1;

    [SerializeField]
    private LimitedChargesSkill limitedChargesSkill;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // With no linked skill, activation does nothing. The target and owner are ignored.
        if (limitedChargesSkill)
        {
            limitedChargesSkill.Recharge(rechargeValue);
        }
    }

    /// <summary>
    /// Reads no attributes from the controller.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
        return;
    }
}
