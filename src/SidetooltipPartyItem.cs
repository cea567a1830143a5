using Data;
using UnityEngine;

/// <summary>
/// A bag slot shown in the side tooltip; IndexValue is the item index on the current hero that gets
/// written after a swap or a buy.
/// </summary>
public class SidetooltipPartyItem : PartyItem
{
    public int IndexValue;

    public override bool FilterInteraction(GameObject pointerDrag)
    {
        if (Locked || CantReceive)
        {
            AudioMenuOpener.Play(SoundType.CLICK_LOCK);
            return false;
        }

        var otherPartyItem = pointerDrag.GetComponent<PartyItem>();
        if (otherPartyItem)
        {
            // Slots marked onlyBasicItems accept only basic, non-consumable items.
            if (!onlyBasicItems || (onlyBasicItems && otherPartyItem.ItemDataL.IsBasic && !otherPartyItem.ItemDataL.IsConsumable))
            {
                var status = SwapItem(otherPartyItem);
                // The hero's item index is written only when the swap succeeded, with the item that
                // now stands in this slot.
                if (status)
                    SideToolTipManager.Instance.currentHero.SetItemInIndex(ItemDataL, IndexValue);
                return status;
            }
            else
            {
                return false;
            }
        }

        var shopItem = pointerDrag.GetComponent<ShopItem>();
        if (shopItem)
        {
            if (!onlyBasicItems || (onlyBasicItems && shopItem.ItemDataL.IsBasic && !shopItem.ItemDataL.IsConsumable))
            {
                var status = BuyItem(shopItem);
                // The bought item now stands in this slot; the shop item was emptied as sold.
                if (status)
                    SideToolTipManager.Instance.currentHero.SetItemInIndex(ItemDataL, IndexValue);
                return status;
            }
            else
            {
                return false;
            }
        }

        AudioMenuOpener.Play(SoundType.CLICK_LOCK);
        return false;
    }
}
