using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One item slot of a hero card on the results screen or the pause party panel. Hover shows the
/// item's tooltip.
/// </summary>
public class EndCombatHudHeroItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image itemImage;
    [SerializeField] private Image itemBg;
    [SerializeField] private Sprite defaultItemSprite;

    private ItemData itemData;

    public void SetItemBg(Sprite border)
    {
        itemBg.sprite = border;
    }

    public void SwapItemImage(Sprite sprite)
    {
        itemImage.sprite = sprite;
        itemImage.enabled = true;
    }

    public void SetItemData(ItemData data)
    {
        itemData = data;
    }

    /// <summary>
    /// A slot the hero's level has not opened yet.
    /// </summary>
    public void SetItemDefault()
    {
        itemData = null;
        itemImage.sprite = defaultItemSprite;
        itemImage.enabled = defaultItemSprite;
    }

    /// <summary>
    /// An open slot with no item.
    /// </summary>
    public void SetItemNoone()
    {
        itemData = null;
        itemImage.enabled = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (itemData)
        {
            TooltipManager.Instance?.ShowClassicItem(itemData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance?.End();
    }
}
