/*
 * On sale, opens a lootbox whose contents depend on the item's "tier" attribute. A tier of 0 is
 * first rerolled at random. Then tier 0 gives four commons and two foods, tier 1 gives a rare, two
 * commons and two foods, and tier 2 or any other value gives an epic and two foods. Each item is
 * instantiated under the bag's holder and offered to the bag; a refused copy becomes gold at its
 * sell value and is destroyed. The shop bag view is then refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMetaLootbox : OnSellBehaviour
{
    [SerializeField]
    private AudioClip lootboxSfx;
    private AttributeController attributeController;
    private void Awake()
    {
        attributeController = GetComponent<AttributeController>();
    }

    public override void Sell(ItemData itemData)
    {
        ItemManager itemManager = ItemManager.Instance;
        BagData bagData = BagData.Instance;

        if (!bagData || !itemManager)
            return;

        List<ItemData> lootboxItems = new List<ItemData>();

        AudioMenuOpener.PlayDirect(lootboxSfx);
        
        int tier = (int)attributeController.GetAttribute("tier").Value;
        // The random draw happens for every tier but only matters for tier 0.
        var r = Random.value;
        
        if (tier == 0)
        {
            // With r ≤ 0.1 the box becomes tier 2 (10%), with r ≤ 0.4 tier 1 (30%), and otherwise
            // it stays 0 (60%); for example, r = 0.25 gives tier 1.
            if (r <= 0.1f)
                tier = 2;
            else if (r <= 0.4f)
                tier = 1;
            else
                tier = 0;
        }    

        switch (tier)
        {
            case 0:
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomFood());
                lootboxItems.Add(itemManager.GetRandomFood());
                break;
            case 1:
                lootboxItems.Add(itemManager.GetRandomOfTier("rare"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomFood());
                lootboxItems.Add(itemManager.GetRandomFood());
                break;
            case 2:
            // Tiers above 2 and negative tiers fall through to this epic box.
            default:
                lootboxItems.Add(itemManager.GetRandomOfTier("epic"));
                lootboxItems.Add(itemManager.GetRandomFood());
                lootboxItems.Add(itemManager.GetRandomFood());
                break;
        }

        foreach (ItemData item in lootboxItems) {
            if (item) {
                var spawnCopy = Instantiate(item, bagData.ItemHolder);
                if (!bagData.SendItemToBag(spawnCopy)) {
                    ShopData.Instance.ChangeGold(spawnCopy.GetSellValue(), false);
                    Destroy(spawnCopy.gameObject);
                }
            }
        }
        ShopBag shopBag = ShopBag.Instance;
        if(shopBag)
            shopBag.Refresh();
    }

}
