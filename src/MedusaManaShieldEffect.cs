/*
 * Gives the target a fresh mana shield buff through its BuffController.
 */
using UnityEngine;

public class MedusaManaShieldEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        target.GetComponent<BuffController>().ReceiveBuff(new MedusaManaShieldBuff(), owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
