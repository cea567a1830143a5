/*
 * Drives controller and keyboard input while a party hero's item slot is selected. Enter builds
 * the button prompts from the slot's item and the shop's current conditions, then lets
 * PointerStateBase draw them. ReceiveInput maps shop actions to tooltip, sell, send-to-bag,
 * shopkeeper or decoration actions, or pushes PartyItemOptionsInputState with this state as
 * FatherState and the same Cursor. Cancel hands selection back to the owning PartyHero and pops
 * this state. The two static flows are also called by the options state, so both states remove
 * themselves and reset the cursor by the same rules.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PartyItemInputState : PointerStateBase
{
    PartyItem partyItem;
    PartyHero partyHero;

    public PartyItemInputState(GameObject gameObject) : base(gameObject)
    {
        partyItem = gameObject.GetComponent<PartyItem>();
        // Read once here and may be null, which is why later uses go through ?. or a truth test.
        partyHero = partyItem.heroController;
    }

    public override void Enter()
    {

        // Empty slot: the only prompt is Cancel, and only when the slot belongs to a hero that has
        // data.
        if (!partyItem.ItemDataL)
        {
            CursorOptions = new List<(Sprite, string)>();

            if (partyHero?.HeroDataL != null)
            {
                CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"));
            }
            
            base.Enter();
            return;
        }
        CursorOptions = new List<(Sprite, string)>
        {
            (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
            (InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputSendBag"),
            (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"),
        };
        
        if (ShopSellPoint.CanSell())
        {
            // Sell goes in at index 2, so with selling allowed the list reads Select, SendBag,
            // Sell, Shift.
            CursorOptions.Insert(2,(InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
        }

        // The decoration and basic-item prompts exclude each other, and the shopkeeper prompt also
        // needs a shopkeeper to be available.
        if (partyItem.ItemDataL.IsDecoration)
        {
            CursorOptions.Add((ClassicInput.ShopkeeperSprite(), "InputXmas"));
        }
        else if (partyItem.ItemDataL.IsBasic && ShopkeeperController.ShopkeepersAvailable())
        {
            CursorOptions.Add((ClassicInput.ShopkeeperSprite(), "InputShopkeeper"));
        }
        
        // Cancel is appended last, so it ends the list whatever else was added.
        if (partyHero?.HeroDataL != null)
        {
            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"));
        }
        base.Enter();

    }

    /// <summary>
    /// Only fades the hero's item display; base.Exit is not called, so the cursor is not dismissed
    /// and the tooltip is not hidden here.
    /// </summary>
    public override void Exit()
    {
        if (partyHero)
        {
            partyHero.heroItems.Fader(false);

        }
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        // Empty slot in classic input: Cancel is the only action handled, returning selection to
        // the hero; every other input falls through and is rejected by the check below.
        if (ClassicInput.Active && partyItem && partyItem.ItemDataL == null)
        {
            
            if (inputAction == InputManager.PlayerControls.ShopActions.Cancel)
            {
                if (partyHero)
                {

                    EventSystem.current.SetSelectedGameObject(partyHero.gameObject);

                    InputManager.RemoveState(this);
                    return true;
                }
            }

        }

        //if itemdata is not set item doesnt exist
        if (!partyItem || partyItem.ItemDataL == null)
            return false;
            
            //if command is cancel and there is a party hero
            if (inputAction == InputManager.PlayerControls.ShopActions.Cancel && (bool)partyHero)
        {
            EventSystem.current.SetSelectedGameObject(partyHero.gameObject);
            InputManager.RemoveState(this);
            return true;

        }
        
        //if command is open to open tooltip
         if(inputAction == InputManager.PlayerControls.ShopActions.OpenTooltip)
        {
            partyItem.TooltipCall();
            return true;
        }

        //if command is submit, open options menu
        if(inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            // The options state reuses this cursor, so its base Enter does not request a new one;
            // it also copies the side-tooltip setting, and FatherState links it back to this
            // state.
            InputManager.AddState(new PartyItemOptionsInputState(GameObject)
            {
                SidetooltipOffset = SidetooltipOffset,
                Cursor = Cursor,
                FatherState = this
            });
            return true;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
        {

            // The cursor is reset only when the sale succeeds; the input counts as handled either
            // way.
            if (ShopSellPoint.Instance.SellItem(partyItem))
            {
                if (Cursor)
                {
                    Cursor.Reset();
                }
            }

            return true;
        }
        
        else if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
        {
            if (ShopBag.Instance.ReceivePartyItem(GameObject))
            {
                if (Cursor)
                {
                    Cursor.Reset();
                }
            }
            return true;

        }
        else if (ClassicInput.IsShopkeeperKey(inputAction))
        {
            if (!partyItem.ItemDataL.IsDecoration)
            {
                // Non-decoration items return the shopkeeper flow's result as is, so a refused
                // quick action leaves the input unhandled; decorations always report handled.
                return ShopkeeperFlow(this, partyItem);
            }
            return XmasFlow(this, partyItem);

        }

        return false;

    }

    

    /// <summary>
    /// Runs the shopkeeper quick action on the item. The out flag, not the returned result, decides
    /// whether the calling state is removed, so the two outcomes are independent here.
    /// </summary>
    public static bool ShopkeeperFlow(InputStateBase inputState, PartyItem targetPartyItem)
    {
        var hideState = false;
        bool res = ShopkeeperController.QuickAction(targetPartyItem, out hideState);
        if (hideState)
        {
            InputManager.RemoveState(inputState);
        }
        return res;
    }
    
    /// <summary>
    /// Removes the calling state and resets its cursor only when the decoration quick action
    /// succeeds, yet returns true in every case, so the key is always consumed. A state that is not
    /// a PointerStateBase has no cursor and is only removed.
    /// </summary>
    public static bool XmasFlow(InputStateBase inputState, PartyItem targetPartyItem)
    {
        if (xmasTreeController.QuickAction(targetPartyItem))
        {
            InputManager.RemoveState(inputState);
            if (inputState is PointerStateBase pointerStateBase)
            {
                if (pointerStateBase != null)
                {
                    pointerStateBase.Cursor?.Reset();
                }
            }
        }
        return true;
    }

}
