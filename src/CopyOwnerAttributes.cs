/*
 * When an owned entity wakes, sets each listed attribute on it to the owner's value of that
 * attribute plus the listed Value. Without an owner nothing is copied.
 */
using System.Collections.Generic;
using UnityEngine;

public class CopyOwnerAttributes : MonoBehaviour
{
    /// <summary>
    /// Public so other components can append entries. Only the entries present when Awake runs are
    /// applied. KrasisMutation has no Value set, while hp adds AttributeValue(20, 0) to the owner's
    /// hp.
    /// </summary>
    public List<AttKeyValue> AttributesToScale = new List<AttKeyValue> {
        new AttKeyValue { Key = "KrasisMutation" },
        new AttKeyValue { Key = "hp", Value = new AttributeValue(20, 0) } }; // Change attributes

    void Awake()
    {
        EntityController entityController = gameObject.GetComponentPlugged<EntityController>();
        EntityController owner = entityController.GetOwner();
        if (!owner)
            return;

        AttributeController ownerAttributes = owner.GetComponent<AttributeController>();
        AttributeController controller = entityController.GetComponent<AttributeController>();
        foreach (AttKeyValue att in AttributesToScale)
            controller.SetAttribute(att.Key, att.Value + ownerAttributes.GetAttribute(att.Key));
    }
}
