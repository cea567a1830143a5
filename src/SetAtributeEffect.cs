/*
 * Overwrites one attribute on the target with a fixed value, by default setting "hp" to (5, 0). It
 * does nothing if the target or its AttributeController is missing, and LoadAttributes has nothing
 * to precompute.
 */
using UnityEngine;

public class SetAtributeEffect : EffectBase
{
    [SerializeField] private string attKey = "hp";
    [SerializeField] private AttributeValue attValue = new(5, 0);

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        AttributeController targetAttController = target.GetComponent<AttributeController>();
        if (!targetAttController) return;

        targetAttController.SetAttribute(attKey, attValue);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
