using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Income row for an item gained after a fight or an interaction. Hover shows the item's tooltip.
/// </summary>
public class EndCombatHudItemIncome : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Colour of the name; callers set it from the item's rarity before SetName.
    /// </summary>
    [SerializeField] public string colorCode = "#fff";
    [SerializeField] private TextMeshProUGUI itemName;
    [SerializeField] private Image itemImage;
    [SerializeField] private Image itemImageBg;

    private ItemData itemData;

    public void SetItemData(ItemData data)
    {
        itemData = data;
    }

    public void SetName(string name)
    {
        itemName.text = "<color=" + colorCode + ">" + name + "</color>";
    }

    public void SwapItemSprite(Sprite sprite, Sprite border)
    {
        itemImage.sprite = sprite;
        if (itemImageBg) itemImageBg.sprite = border;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (itemData)
        {
            TooltipManager.Instance.ShowClassicItem(itemData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnDrop(PointerEventData eventData)
    {
    }
}
