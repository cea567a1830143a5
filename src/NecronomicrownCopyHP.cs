/*
 * Sets the target's hp attribute to the owner's hp value scaled by hpCopyFactor, so owner hp 200
 * with the default 0.5 sets the target to 100. Nothing happens unless both entities are present.
 */
using UnityEngine;

public class NecronomicrownCopyHP : EffectBase
{
    [SerializeField]
    private float hpCopyFactor = 0.5f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
        {
            return;
        }

        var ownerAttController = owner.GetComponent<AttributeController>();
        var targetAttController = target.GetComponent<AttributeController>();

        var targetHP = ownerAttController.GetAttribute("hp");

        targetAttController.SetAttribute("hp", new AttributeValue(targetHP.Value * hpCopyFactor));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
