/*
 * Puts an ImpExplosionBuff on the target, with explosion damage that LoadAttributes computes ahead
 * of time, so LoadAttributes has to run before Activate for the caster's stats to count.
 */
using UnityEngine;

public class ImpBurnBuffEffect : EffectBase {
    [SerializeField]
    private float baseDamage = 2f;

    [SerializeField]
    private float scale = 20f;

    [SerializeField]
    private float radius = 2f;

    [SerializeField]
    private Sprite buffSprite;

    [SerializeField]
    private Sprite burnBuffSprite;

    [SerializeField]
    private GameObject fxObject;

    private float totalDamage;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null) {
        if (!target) {
            return;
        }

        var impExplo = new ImpExplosionBuff() {
            DamageBase = totalDamage,
            Radius = radius,
            FXObject = fxObject,
            Sprite = buffSprite,
            SpriteBurn = burnBuffSprite
        };

        // The target is expected to carry a BuffController.
        target.GetComponent<BuffController>().ReceiveBuff(impExplo, owner);
    }

    public override void LoadAttributes(AttributeController attributeController) {
        var apValue = attributeController.GetAttribute("ap") * scale / 100f;
        // With base 2, ap 50 and scale 20, ap adds 10, giving 12 plus the "dmg" attribute.
        totalDamage = baseDamage + apValue + attributeController.GetAttribute("dmg");
    }
}
