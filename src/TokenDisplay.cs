/*
 * Shows one synergy's icon, tinted with that synergy's colour, next to a token count. Setting
 * Synergy or Count updates its UI element at once, and each element is skipped if it is not
 * assigned. Hovering opens the shop tooltip for this display through ShopTooltip, while leaving
 * closes it through TooltipManager instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One synergy's token stack in the old shop's TokenWindow.
/// </summary>
public class TokenDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text countText;

    private SynergyData synergy;
    private int count;

    public SynergyData Synergy
    {
        get => synergy;
        set
        {
            synergy = value;
            // A null synergy is still stored but leaves the previous sprite and colour on the
            // icon.
            if (icon && synergy)
            {
                icon.sprite = synergy.Sprite;
                icon.color = synergy.Color;
            }
        }
    }

    public int Count
    {
        get => count;
        set
        {
            count = value;
            if (countText) countText.text = count.ToString();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ShopTooltip.Instance) ShopTooltip.Instance.SetUp(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (TooltipManager.Instance) TooltipManager.Instance.End();
    }
}
