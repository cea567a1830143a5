/*
 * On purchase, clones itemToGive under the bag's ItemHolder into the bought hero's item slot 0,
 * then assigns the hero to its slot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnWukongPurchase : OnPurchaseEffect
{
    [SerializeField] private bool onlyFirstShop = true;
    [SerializeField] private ItemData itemToGive;

    public override void Purchase(HeroDataRework purchasee, PartyHero slot)
    {
        if (onlyFirstShop)
        {
            // When onlyFirstShop is set, nothing happens unless the active scene's base name is
            // "Shop Rework First".
            if (ClassicTooltips.BaseScene(SceneManager.GetActiveScene().name) != "Shop Rework First" )
            {
                return;
            }   
        }
        ItemData itemInstance = Instantiate(itemToGive, BagData.Instance.ItemHolder);
        
        // The item is set before SetHero, so the slot receives a hero that already holds it.
        purchasee.SetItemInIndex(itemInstance, 0);
        slot.SetHero(purchasee);
    }
}
