/*
 * Adds a fixed set of attribute key-values to an AttributeController in duel mode. Before the
 * controller is initialized, ManualAdd and ManualRemove edit its starting values. After that,
 * ManualAdd adds the values directly unless tooltipOnly is set, and ManualRemove does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuelExtraAttributes : MonoBehaviour
{
    [SerializeField] private List<AttKeyValue> attKeyValues = new List<AttKeyValue>();
    [SerializeField] private AttributeController attributeController;
    [SerializeField] private bool tooltipOnly = false;

    private void Awake()
    {
        if (!DuelProgressManager.IsGameModeDuel) return;

        // Falls back to the component on this object when none was assigned in the Inspector.
        if (!this.attributeController)
            this.attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        if (!DuelProgressManager.IsGameModeDuel) return;

        ManualAdd(this.attributeController);
    }

    public void ManualAdd(AttributeController targetAttController)
    {
        if (!targetAttController.Initialized)
        {
            foreach (var att in attKeyValues)
            {
                targetAttController.StartingValuesAdd(att);
            }
            return;
        }

        // With tooltipOnly set, the values still reach the starting values but are kept out of a
        // live controller.
        if (tooltipOnly) return;
        foreach (var att in attKeyValues)
        {
            targetAttController.AddAttributeValue(att);
        }       
    }


    public void ManualRemove(AttributeController targetAttController)
    {
        if (targetAttController.Initialized) return;
        
        foreach (var att in attKeyValues)
        {
            targetAttController.StartingValuesRemove(att);
        }
    }

    public List<AttKeyValue> GetExtraAttributes()
    {
        return attKeyValues;
    }
}
