/*
 * Sets the target's Health through SetCurrent using hpPercent with a true flag, then refreshes its
 * health bar if it has one. A missing target or Health does nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SetHealthPercentageEffect : EffectBase {
    [SerializeField] private float hpPercent= .5f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null) {
        if (!target || !target.TryGetComponent(out Health targetHp)) {
            return;
        }

        targetHp.SetCurrent(hpPercent, true);

        if (target.TryGetComponent(out HealthBar healthBar)) {
            healthBar.UpdateHpBar(0);
        }
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
