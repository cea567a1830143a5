/*
 * Reads the KrasisMutation attribute at Start and appends one entry from attributesToScale to the
 * AttributesToScale list of the linked CopyOwnerAttributes. Values 1, 2 and 3 pick the first,
 * second and third entries, and any other value adds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BiomancerSetMutation : MonoBehaviour
{
    [SerializeField]
    CopyOwnerAttributes krasisAttributeCopier;

    [SerializeField]
    List<AttKeyValue> attributesToScale = new List<AttKeyValue>
    {
        new AttKeyValue { Key = "ap", Value = new AttributeValue(7f, 0) },
        new AttKeyValue { Key = "cdr", Value = new AttributeValue(0f, 75) },
        new AttKeyValue { Key = "armor", Value = new AttributeValue(3f, 0) }
    };

    AttributeController attributeController;

    void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    void Start()
    {
        // Only the exact values 1, 2 and 3 match a case. Any other value, such as 0 or 4, falls
        // through and leaves the copier's list unchanged.
        switch(attributeController.GetAttribute("KrasisMutation").Value)
        {
            case 1:
                krasisAttributeCopier.AttributesToScale.Add(attributesToScale[0]);
                return;
            case 2:
                krasisAttributeCopier.AttributesToScale.Add(attributesToScale[1]);
                return;
            case 3:
                krasisAttributeCopier.AttributesToScale.Add(attributesToScale[2]);
                return;
        }
    }
}
