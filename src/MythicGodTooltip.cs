/*
 * Pointer and joystick input for a mythic god icon. With classic tooltips on, hovering shows the
 * god's tooltip except while dragging, and pressing closes it. With classic tooltips off, pressing
 * or the joystick path ends any open tooltip, shows the god's data and switches the side panel to
 * tab 1. Drops on the icon are passed to the shrine controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Lean.Localization;
using DG.Tweening;

public class MythicGodTooltip : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, IDropHandler, ITooltipHaver
{

    [SerializeField] private MythicGodTooltipData data;

    public Color titleColor = Color.white;

    [SerializeField] private ShrineController shrineController;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!ClassicTooltips.Enabled || eventData.dragging)
            return;

        AudioMenuOpener.Play(Data.SoundType.TooltipShow);
        data.ShowTooltip();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance.End();
            return;
        }
        else if(eventData.dragging)
        {
            return;
        }

        ButnFunction();
    }

    public void ShowTooltipJoystick()
    {
        ButnFunction();
    }

    public void ButnFunction()
    {
        TooltipManager.Instance.End();
        AudioMenuOpener.Play(Data.SoundType.TooltipShow);
        data.ShowTooltip();
        SideToolTipManager.Instance.ChangeTab(1);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnDrop(PointerEventData eventData)
    {
        shrineController?.FilterDragInteraction(eventData.pointerDrag);
    }

    public void ShowTooltip()
    {
        TooltipManager.SetControllerPosition(transform.position);
        data.ShowTooltip();
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }
}
