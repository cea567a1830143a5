/*
 * Shows one compendium grid cell: an item icon with its rarity border, or a locked placeholder
 * when Setup receives null. Hovering, or the ShowTooltip path that also positions the tooltip at
 * the cell, selects the cell through CompendiumController.Instance.SelectedCell. This deselects
 * the previously selected cell, so only one cell is highlighted at a time, and fills the tooltip
 * with a localized title and description. Leaving the cell or calling HideTooltip deselects it and
 * closes the tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class CompendiumCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ITooltipHaver
{

    [SerializeField] Image icon;
    [SerializeField] Image bg;
    [SerializeField] private Image selectedPointer;
    [SerializeField] private Image selectedButton;
    [SerializeField] private bool isSelected;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite lockedBg;
    [SerializeField] private Color hiddenColor;
    [SerializeField] private bool canBeSelected;
    private ItemData data;


    public void Setup(ItemData _item)
    {
        // A gray background marks a cell as unselected; Select turns it white.
        bg.color = Color.gray;
        if(_item) 
        {
            data = _item;
            icon.sprite = _item.Sprite;
            bg.sprite = ItemManager.Instance.RarityStringToSpriteBorder(_item.Rarity);
            selectedPointer.enabled = false;
            selectedButton.color = hiddenColor;
        } else {
            icon.sprite = lockedSprite;
            bg.sprite = lockedBg;
            selectedPointer.enabled = false;
            selectedButton.color = hiddenColor;
        }


    }

    /// <summary>
    /// Needs CompendiumController.Instance to exist.
    /// </summary>
    public void Select()
    {
        if (CompendiumController.Instance.SelectedCell)
        {
            CompendiumController.Instance.SelectedCell.Deselect();
        }

        CompendiumController.Instance.SelectedCell = this;
        selectedPointer.enabled = true;
        selectedButton.color = Color.white;
        bg.color = Color.white;
    }

    public void Deselect()
    {
        selectedPointer.enabled = false;
        selectedButton.color = hiddenColor;
        bg.color = Color.gray;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Select();
        if (data)
        {
            // The title is wrapped in a color tag whose hex value comes from the lower-cased
            // rarity, and literal backslash-n sequences in the description become real line
            // breaks.
            TooltipManager.Instance.SetUpTooltipItem(data, "<color=" + ColorManager.Instance.GetKeyHex(data.Rarity.ToLower()) + ">" + Lean.Localization.LeanLocalization.GetTranslationText("itemTitle_" + data.Name) + "</color>", null, null, Lean.Localization.LeanLocalization.GetTranslationText("itemDesc_" + data.Name).Replace(@"\n", "\n"));
        } else {
            // Locked cells pass no item and use fixed localized texts.
            TooltipManager.Instance.SetUpTooltipItem(null, Lean.Localization.LeanLocalization.GetTranslationText("This item is locked"), null, null, Lean.Localization.LeanLocalization.GetTranslationText("You can unlock this item performing challenges."));
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Deselect();
        TooltipManager.Instance.End();
    }

    public void ShowTooltip()
    {
        Select();
        // Places the tooltip at the cell for the non-pointer path, which the pointer handler does
        // not do.
        TooltipManager.SetControllerPosition(transform.position);
        if (data)
        {
            TooltipManager.Instance.SetUpTooltipItem(data, "<color=" + ColorManager.Instance.GetKeyHex(data.Rarity.ToLower()) + ">" + Lean.Localization.LeanLocalization.GetTranslationText("itemTitle_" + data.Name) + "</color>", null, null, Lean.Localization.LeanLocalization.GetTranslationText("itemDesc_" + data.Name).Replace(@"\n", "\n"));
        }
        else
        {
            TooltipManager.Instance.SetUpTooltipItem(null, Lean.Localization.LeanLocalization.GetTranslationText("This item is locked"), null, null, Lean.Localization.LeanLocalization.GetTranslationText("You can unlock this item performing challenges."));
        }
    }

    public void HideTooltip()
    {
        Deselect();
        TooltipManager.Instance.End();
    }
}
