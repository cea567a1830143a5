/*
 * Gives biomass to a target that has a BiomassController. The amount is worked out in
 * LoadAttributes from a per-level base plus attribute-scaled bonuses, and cached in finalValue.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiveBiomassEffect : EffectBase
{
    [SerializeField]
    List<float> value = new List<float> { 2f };
    [SerializeField]
    List<AttributeScale> scales = new List<AttributeScale> { new AttributeScale() };

    float finalValue;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

        BiomassController biomassController;

        // Targets without a biomass pool are ignored.
        if (!target.TryGetComponent<BiomassController>(out biomassController))
            return;

        biomassController.GainBiomass(finalValue);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // finalValue stays 0 until LoadAttributes runs. For example, a base of 2 with ap 40 at
        // scale 50 gives 2 + 40 × 50 / 100 = 22.
        finalValue = value.SafeIndex(attributeController.GetLevel());
        foreach (AttributeScale scale in scales)
        {
            float lvlScale = scale.Scale.SafeIndex(attributeController.GetLevel());
            finalValue += attributeController.GetAttribute(scale.Type) * lvlScale / 100f;
        }
    }

}
