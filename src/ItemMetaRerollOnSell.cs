/*
 * On sale, this rerolls the shop when a seller controller exists, then rerolls the bag in place.
 * The sold item's slot is cleared. Decorations, non-basic consumables and unique items are kept.
 * Basic consumables are swapped for random food, and every other item for a random item of its own
 * rarity. Each new copy takes the old item's index before the old object is destroyed. The shop
 * bag view is refreshed and the effect is played.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMetaRerollOnSell : OnSellBehaviour
{
    [SerializeField]
    private FXEffect effect;
    public override void Sell(ItemData itemData)
    {
        ShopSellerController controller = ShopSellerController.Instance;
        if (controller)
            controller.RerollDirect();

        ItemManager itemManager = ItemManager.Instance;
        BagData bagData = BagData.Instance;

        if (!bagData || !itemManager)
            return;

        for(int i = 0; i < bagData.GetBagItems().Count; i++)
        {
            ItemData bagItem = bagData.GetBagItems()[i];
            if (bagItem)
            {
                if (bagItem == itemData)
                {
                    bagData.SetItemInIndex(null, i);
                    continue;
                }
                
                if (bagItem.IsDecoration)
                    continue;

                if (bagItem.IsConsumable&&!bagItem.IsBasicConsumable)
                    continue;

                if (bagItem.Rarity == "unique")
                    continue;

                // The old item is passed to the picker in a one-element list along with the
                // request.
                ItemData randomReroll = bagItem.IsConsumable ? itemManager.GetRandomFood(new List<ItemData>() { bagItem})
                    : itemManager.GetRandomOfTier(bagItem.Rarity, new List<ItemData>() { bagItem });
                var spawnCopy = Instantiate(randomReroll, bagData.ItemHolder);
                bagData.SetItemInIndex(spawnCopy, i);
                Destroy(bagItem.gameObject);
            }
        }
        ShopBag shopBag = ShopBag.Instance;
        if (shopBag)
            shopBag.Refresh();

        effect.Activate(null, null, null);
    }
}
