/*
 * Keeps the BlockEffect stack count tied to armor: baseStacks plus floor(armor × scale% for the
 * current level). The count is recomputed in Start and whenever the "armor" attribute changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnightBlockModifier : MonoBehaviour
{
    [SerializeField]
    private int baseStacks;

    [SerializeField]
    private List<float> scale = new List<float> { 100 };

    private BlockEffect blockEffect;
    private AttributeController attributeController;

    private void Awake()
    {
        blockEffect = gameObject.GetComponentPlugged<BlockEffect>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        UpdateValue();
        attributeController.OnAttributeChange += (string attKey) =>
        {
            if ("armor" == attKey)
            {
                UpdateValue();
            }
        };
    }

    private void UpdateValue()
    {
        // SafeIndex picks the scale entry by level. With the default 100 and 7.5 armor, floor
        // gives 7 extra stacks.
        var armor = attributeController.GetAttribute("armor").Value * scale.SafeIndex(attributeController.GetLevel()) / 100;
        blockEffect.SetQuantity(baseStacks + Mathf.FloorToInt(armor));
    }
}
