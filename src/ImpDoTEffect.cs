/*
 * Applies an ImpDoTBuff to the target, built from damage computed in LoadAttributes. The damage is
 * baseDamage, plus scale percent of the scaleType attribute, plus the "dmg" attribute. For
 * example, ap 50 with scale 20 contributes 10 on top of the base 2.
 */
using UnityEngine;



public class ImpDoTEffect : EffectBase
{
    [SerializeField]
    private float baseDamage = 2f;

    [SerializeField]
    private string scaleType = "ap";
    [SerializeField]
    private float scale = 20f;

    [SerializeField]
    private string buffId = ImpDoTBuff.StaticId;

    [SerializeField]
    private Sprite buffSprite;
    float duration = 6f;

    float totalDamage;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        BuffController buffController = target.GetComponent<BuffController>();

        // Each activation builds a fresh buff, with the owner as its source, and hands it to the
        // target's BuffController.
        ImpDoTBuff buff = new ImpDoTBuff() { owner = owner, DamageBase = totalDamage, Duration = duration, Id = buffId, Sprite = buffSprite };
        buffController.ReceiveBuff(buff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        var ability = attributeController.GetAttribute(scaleType) * scale / 100;
        totalDamage = baseDamage + ability + attributeController.GetAttribute("dmg");
    }
}
