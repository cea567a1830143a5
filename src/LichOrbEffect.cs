/*
 * Hands the target a LichOrbBuff built from inspector values and switches on the orb visual.
 * Damage is set in LoadAttributes, so that call must come before Activate.
 */
using UnityEngine;

public class LichOrbEffect : EffectBase
{
    [SerializeField] private float damageBase = 5;
    [SerializeField] private float damageLvl = 2.5f;
    [SerializeField] private float damageScale = 100;
    [SerializeField] private int maxStacks = 10;
    [SerializeField] private Sprite buffSprite;
    [SerializeField] private GameObject orbVisual;

    private float damage;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        orbVisual.SetActive(true);

        LichOrbBuff lichOrbBuff = new LichOrbBuff
        {
            Sprite = buffSprite,
            BaseDamage = damage,
            DamageScale = damageScale,
            MaxStacks = maxStacks,
            OrbVisual = orbVisual
        };

        target.GetComponent<BuffController>().ReceiveBuff(lichOrbBuff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Example: level 4 with damageBase 5 and damageLvl 2.5 gives 5 + 4 * 2.5 = 15, which
        // becomes the buff's BaseDamage.
        damage = damageBase + attributeController.GetLevel() * damageLvl;
    }
}
