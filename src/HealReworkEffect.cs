/*
 * Heals the target by a level-scaled amount. LoadAttributes builds it from the per-level base
 * heal, plus each configured attribute scaled by a per-level percentage, plus the owner's "heal"
 * attribute. Awake seeds the amount with the first base entry for use before loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealReworkEffect : EffectBase
{
    [SerializeField] private List<float> heal = new() { 2 };
    [SerializeField] private List<AttributeScale> scales = new();
    private float loadedValue = 0;

    private void Awake()
    {
        loadedValue = heal.SafeIndex(0);
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        Health targetHealth = target.GetComponent<Health>();
        if (!targetHealth) return;

        targetHealth.TakeHeal(new DamagePayload(loadedValue, owner));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        float value = heal.SafeIndex(attributeController.GetLevel());
        foreach (AttributeScale attributeScale in scales)
        {
            // The scale is a percentage. An "ap" of 40 with scale 25 at this level adds 40 * 25 /
            // 100 = 10.
            float toAdd = attributeController.GetAttribute(attributeScale.Type).Value * attributeScale.Scale.SafeIndex(attributeController.GetLevel()) / 100;
            value += toAdd;
        }

        loadedValue = value + attributeController.GetAttribute("heal");
    }
}
