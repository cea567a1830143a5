/*
 * Input state for an item on sale in the shop. Enter lists Select, BuyBag, an optional Sell and
 * Shift prompts below the item, or no prompts for an empty slot. ReceiveInput opens the tooltip,
 * sells the item directly, sends it to the bag, or pushes ShopItemOptionsInputState sharing this
 * cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class ShopItemInputState : PointerStateBase
{
    ShopItem shopItem;

    public ShopItemInputState(GameObject gameObject) : base(gameObject)
    {
        shopItem = gameObject.GetComponent<ShopItem>();
        // Places the cursor 0.65 units below the item.
        Offset = new Vector3(0, -0.65f);
    }

    public override void Enter()
    {

        if(shopItem.ItemDataL == null)
        {
            // An empty slot still calls base.Enter, so the cursor moves onto it with no prompts.
            CursorOptions = new List<(Sprite, string)>();
            base.Enter();
            return;
        }

        CursorOptions = new List<(Sprite, string)>
        {
            (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
            (InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputBuyBag"),
        };


        if (ShopSellPoint.CanSell())
        {
            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
        }
        CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));
        base.Enter();

    }

    /// <summary>
    /// Empty override: the cursor is not dismissed when this state is left.
    /// </summary>
    public override void Exit()
    {

    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (shopItem == null || shopItem.ItemDataL == null)
        {
            return false;
        }

        if (inputAction == InputManager.PlayerControls.ShopActions.OpenTooltip)
        {
            shopItem.ShowTooltip();
            return true;
        }
        
        
        if(inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            InputManager.AddState(new ShopItemOptionsInputState(GameObject)
            {
                Cursor = Cursor,
                FatherState = this,
            });
            return true;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
        {
            // The cursor is reset only on a successful sale; both sell and bag inputs are consumed
            // either way.
            if(ShopSellPoint.Instance.DirectSellItem(shopItem))
            {
                Cursor.Reset();
            }
            return true;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
        {
            if (ShopBag.Instance.ReceivePartyItem(GameObject))
            {
                Cursor.Reset();
            }
            return true;
        }

        return false;

    }

   
}
