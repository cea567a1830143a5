using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tooltip of a god slot on the Dreek score panel: the god's text, and its bless skill when the god
/// leads (IsBless) or its curse otherwise. Works like MythicGodTooltip.
/// </summary>
public class DreekBlessTooltip : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, ITooltipHaver
{
    public bool IsBless;
    public string TextKey;

    private AttributeController attributeController;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!ClassicTooltips.Enabled || eventData.dragging) return;

        Show();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance.End();
            return;
        }

        TooltipManager.Instance.End();
        Show();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void ShowTooltip()
    {
        TooltipManager.SetControllerPosition(transform.position);
        Show();
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }

    private void Show()
    {
        if (string.IsNullOrEmpty(TextKey)) return;

        AudioMenuOpener.Play(Data.SoundType.TooltipShow);
        SideToolTipManager.Instance.ShowDreekBless(TextKey, IsBless, attributeController);
    }
}
