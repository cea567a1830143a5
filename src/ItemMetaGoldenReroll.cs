using UnityEngine;
/// <summary>
/// On sale, asks the shop seller controller for a golden reroll and plays the effect; nothing
/// happens when no controller exists.
/// </summary>
public class ItemMetaGoldenReroll : OnSellBehaviour
{
    [SerializeField]
    private FXEffect sfx;
    public override void Sell(ItemData itemData)
    {
        ShopSellerController controller = ShopSellerController.Instance;
        if (!controller)
            return;

        controller.GoldenRerollDirect();

        sfx.Activate(null,null,null);
    }

}
