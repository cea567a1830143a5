/*
 * Holds one mythic god's text key and skill keys. ShowTooltip passes them, with the attribute
 * controller cached in Awake, to the side tooltip manager's mythic god view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class MythicGodTooltipData : MonoBehaviour
{

    [SerializeField] private string TextKey;
    [SerializeField] private List<string> skillsKeys = new List<string>();
    private AttributeController attributeController;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public void ShowTooltip()
    {
        SideToolTipManager.Instance.ShowMythicGod(TextKey, skillsKeys, attributeController);
    }
}
