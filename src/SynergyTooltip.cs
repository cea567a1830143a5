
/*
 * While the pointer is over the element, shows the assigned synergy's tooltip, and hides any
 * tooltip on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lean.Localization;
using UnityEngine.InputSystem;
using TMPro;
using static UnityEngine.UI.GridLayoutGroup;
using Data;
public class SynergyTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public SynergyData synergy;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (synergy)
        {
            // The 0 is passed as-is to SetUpSynergy.
            TooltipManager.Instance.SetUpSynergy(synergy, 0);
            AudioMenuOpener.Play(SoundType.UI_HoverObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }
}
