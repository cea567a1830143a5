/*
 * Adds stackValue to the target's attributeId attribute on every activation, so repeated
 * activations add up. A target without an AttributeController is skipped.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class GainAttributeEffect : EffectBase
{
    [SerializeField] private string attributeId = "dmg";
    [SerializeField] private AttributeValue stackValue = new AttributeValue(0, 5);

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !target.TryGetComponent(out AttributeController attributeController))
        {
            return;
        }

        attributeController.AddAttributeValue(attributeId, stackValue);
    }

    /// <summary>
    /// Nothing is loaded, so stackValue stays fixed.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController) { }
}
