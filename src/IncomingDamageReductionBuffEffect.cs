/*
 * An effect that gives the target a new IncomingDamageReductionBuff, built from the serialized id,
 * sprite and factor, through the target's BuffController. A missing target does nothing.
 * LoadAttributes is empty, so the factor never depends on attributes.
 */
using UnityEngine;

public class IncomingDamageReductionBuffEffect : EffectBase
{
    [SerializeField] private string buffId = "DamageReduction";
    [SerializeField] private Sprite buffSprite;
    [SerializeField] private float damageFactor = 1;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        target.gameObject.GetComponentPlugged<BuffController>().ReceiveBuff(new IncomingDamageReductionBuff()
        {
            Id = buffId,
            Sprite = buffSprite,
            DamageFactor = damageFactor
        }, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
