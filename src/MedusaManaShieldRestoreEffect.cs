/*
 * Refills the target's mana shield by baseValue plus BonusValue, capped at the shield maximum
 * inside RestoreShield.
 */
using UnityEngine;

public class MedusaManaShieldRestoreEffect : EffectBase
{
    [SerializeField] private float baseValue;
    public float BonusValue { get; set; }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Targets without a BuffController or without a mana shield buff are ignored.
        if (!target || !target.TryGetComponent<BuffController>(out BuffController buffController) || !buffController.TryGetBuff(MedusaManaShieldBuff.ID, out BuffBase buff))
            return;

        (buff as MedusaManaShieldBuff).RestoreShield(baseValue + BonusValue);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
