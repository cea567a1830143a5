/*
 * Smith input slot that accepts only items CanRefine allows: basic, not consumable, and below max
 * level unless creative mode is on. Dragged party items are swapped in, shop items are bought, and
 * token displays are handed to smithController; anything else gets the lock sound. Hovering shows
 * the item tooltip, the smith's own hover when empty, or a red-marked reason when a dragged item
 * cannot be refined.
 */
using Data;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;

public class SmithEntryItem : PartyItem
{
    [SerializeField] private SmithController smithController;

    public static bool CanRefine(ItemData itemData)
    {
        // A null item is never refinable.
        return itemData && itemData.IsBasic && !itemData.IsConsumable && (!itemData.IsMaxLevel() || IsCreativeModeAux.IsCreativeMode);
    }

    public override bool FilterInteraction(GameObject pointerDrag)
    {
        if (Locked || CantReceive)
        {
            AudioMenuOpener.Play(SoundType.CLICK_LOCK);
            return false;
        }

        // Case parent exists, parent is a PartyItem, handle trade.
        if (pointerDrag.TryGetComponent(out PartyItem otherPartyItem))
        {
            // Dropping the slot's own item back on itself does nothing.
            if (otherPartyItem == this)
            {
                return false;
            }

            // Refused refinements return false without the lock sound, unlike unknown sources
            // below.
            if (!CanRefine(otherPartyItem.ItemDataL))
            {
                return false;
            }

            return SwapItem(otherPartyItem);
        }

        if (pointerDrag.TryGetComponent(out ShopItem shopItem))
        {
            if (!CanRefine(shopItem.ItemDataL))
            {
                return false;
            }

            return BuyItem(shopItem);
        }

        if (pointerDrag.TryGetComponent(out ShopTokenDisplay _))
        {
            return smithController.ReceiveShopObject(pointerDrag);
        }

        AudioMenuOpener.Play(SoundType.CLICK_LOCK);
        return false;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.CLICK_SELECT);

        if (ItemDataL == null && !eventData.dragging)
        {
            smithController.OnPointerEnter(eventData);
            return;
        }

        if (!eventData.dragging)
        {
            if (ItemDataL != null)
            {
                ShowItemTooltip();
            }

            return;
        }

        var partyItem = eventData.pointerDrag.GetComponent<PartyItem>();
        var shopItem = eventData.pointerDrag.GetComponent<ShopItem>();

        if (!partyItem && !shopItem)
        {
            return;
        }

        // A PartyItem on the dragged object takes precedence over a ShopItem.
        var dragItemData = partyItem ? partyItem.ItemDataL : shopItem.ItemDataL;
        if (!dragItemData)
        {
            return;
        }

        // Checked before max level, so a non-basic item shows only the basic-item warning.
        if (!dragItemData.IsBasic || dragItemData.IsConsumable)
        {
            TooltipManager.Instance?.SetUp(RedX(LeanLocalization.GetTranslationText("The Smith")), LeanLocalization.GetTranslationText("OnlyBasicItem"));
            return;
        }

        if (dragItemData.IsMaxLevel() && !IsCreativeModeAux.IsCreativeMode)
        {
            TooltipManager.Instance?.SetUp(RedX(LeanLocalization.GetTranslationText("The Smith")), LeanLocalization.GetTranslationText("SmithMaxRefinement"));
        }
    }

    private string RedX(string original)
    {
        // Wraps the text in red X markers on both sides.
        return (string)new ColoredText("X ", Color.red) + original + (string)new ColoredText(" X", Color.red);
    }
}
