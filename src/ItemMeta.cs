/*
 * ItemMeta only holds an ItemData reference for sibling components such as ItemMetaPigbank to
 * read. On sale, ItemMetaDuelPresent plays a sound, turns the item's "tier" attribute into a fixed
 * list of random items and instantiates each under the bag's item holder. Each copy is then
 * offered to the bag; a copy the bag refuses is converted into its sell value in gold and
 * destroyed. Afterwards it refreshes the shop bag view, if one exists, and saves everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMeta : MonoBehaviour
{
    public ItemData ItemData;
    
}
public class ItemMetaDuelPresent: OnSellBehaviour
{
    [SerializeField]
    private AudioClip lootboxSfx;
    [SerializeField]
    private ItemData coalRef;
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

        // The cast truncates, so 4.9 counts as tier 4; any tier outside 1 to 5 yields only the
        // coal item.
        int tier = (int)attributeController.GetAttribute("tier").Value;
        switch (tier)
        {
            case 5:
                lootboxItems.Add(itemManager.GetRandomOfTier("legendary"));
                lootboxItems.Add(itemManager.GetRandomOfTier("epic"));
                break;
            case 4:
                lootboxItems.Add(itemManager.GetRandomOfTier("epic"));
                lootboxItems.Add(itemManager.GetRandomOfTier("rare"));
                break;
            case 3:
                lootboxItems.Add(itemManager.GetRandomOfTier("rare"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                break;
            case 2:
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                break;
            case 1:
                lootboxItems.Add(itemManager.GetRandomOfTier("common"));
                break;
            default:
                lootboxItems.Add(coalRef);
                break;
        }

        foreach (ItemData item in lootboxItems)
        {
            // Entries that came back null are skipped, so a tier pool with nothing to offer just
            // gives fewer items.
            if (item)
            {
                var spawnCopy = Instantiate(item, bagData.ItemHolder);
                if (!bagData.SendItemToBag(spawnCopy))
                {
                    ShopData.Instance.ChangeGold(spawnCopy.GetSellValue(),false);
                    Destroy(spawnCopy.gameObject);
                }
            }
        }
        ShopBag shopBag = ShopBag.Instance;
        if (shopBag)
            shopBag.Refresh();

        WickedSaveManager.Instance.SaveAll();
    }

}
