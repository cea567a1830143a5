/*
 * Shows a tooltip built from a nested list of tooltip keys when the pointer presses this element,
 * or when it enters and classic tooltips are on, and hides it when the pointer leaves.
 * ChangeTooltip swaps the key grid. ShowTooltip turns the grid into a column layout through
 * TooltipManager, places it at this transform and hands it the AttributeController found in Awake.
 * isActive and tooltipFramework hold the state between a show and the following hide or re-show.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomTooltipRework : SerializedMonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, ITooltipHaver
{
    /// <summary>
    /// Passed whole to TooltipManager.GenerateColumnSetUp; the default is a single list holding one
    /// key.
    /// </summary>
    [SerializeField]
    private List<List<TooltipManager.TooltipTypeKey>> tooltipCells = new List<List<TooltipManager.TooltipTypeKey>> { new List<TooltipManager.TooltipTypeKey> { new TooltipManager.TooltipTypeKey("TODO") } };
    private bool isActive = false;
    private AttributeController attributeController;
    private TooltipColumnOrder tooltipFramework;

    public static CustomTooltipRework ActiveSidetooltip;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }
	
    public void ChangeTooltip(string newTooltip)
    {
        // Wraps one key into a one-by-one grid, so a plain string key goes down the same path as a
        // full grid.
        ChangeTooltip(new List<List<TooltipManager.TooltipTypeKey>> { new List<TooltipManager.TooltipTypeKey> { new TooltipManager.TooltipTypeKey(newTooltip) } });
    }

    public void ChangeTooltip(List<List<TooltipManager.TooltipTypeKey>> newTooltip)
    {
        // Only the reference is stored. A tooltip already on screen is not rebuilt; the new grid
        // shows on the next ShowTooltip.
        tooltipCells = newTooltip;
    }
	

    public void OnPointerDown(PointerEventData eventData)
    { 
        AudioMenuOpener.Play(Data.SoundType.MENU);
        SideToolTipManager.Instance?.ResetText();  
        ShowTooltip();
    }
    public void SelectButton()
    {
        // Passes null event data, which OnPointerDown never reads, so code can call this to act
        // like a press.
        OnPointerDown(null);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
        isActive = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // While a drag passes over the element, nothing happens, not even the sound.
        if (eventData.dragging)
        {
            return;
        }
        AudioMenuOpener.Play(Data.SoundType.MENU);
        // When classic tooltips are off, only a press (OnPointerDown or SelectButton) shows the
        // tooltip.
        if (ClassicTooltips.Enabled)
        {
            ShowTooltip();
        }
    }

    public void ShowTooltip()
    {
        // An empty outer list returns before any state changes, so isActive stays as it was.
        if (tooltipCells.IsEmpty()) return;
        isActive = true;
        if (tooltipFramework != null)
        {
            // The previous layout is destroyed before a new one is made, so repeated presses keep
            // only one layout.
            Destroy(tooltipFramework);
        }
        Debug.Log("SHOW TOOLTIP SINERGY");
        tooltipFramework = TooltipManager.GenerateColumnSetUp(tooltipCells);
        // The position is set before SetUpWithPreset builds the tooltip from the new layout.
        TooltipManager.SetControllerPosition(transform.position);
        TooltipManager.Instance.SinergyContext = true;
        TooltipManager.Instance.SetUpWithPreset(tooltipFramework, attributeController);
    }
}
