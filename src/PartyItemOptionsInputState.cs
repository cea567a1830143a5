/*
 * Options mode for a party item slot, pushed by PartyItemInputState on submit. Enter opens the
 * tooltip, fades the slot, shows hotkey labels, turns off UI navigation on the slot's Selectable,
 * saves the father state's prompts from the shared cursor and draws its own; Exit undoes each of
 * these. While it is active, the slot actions or the king action move the item to the hero with
 * that index, and the bag, sell and shopkeeper keys act on the item directly. Successful bag, sell
 * and hero transfers pop this state and reset the cursor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PartyItemOptionsInputState : PointerStateBase
{
    private PartyItem partyItem;
    /// <summary>
    /// The slot's navigation as it was before Enter cleared it; Exit puts it back.
    /// </summary>
    private Navigation navigationOriginal;
    private List<(Sprite, string)> optionsOriginal = new List<(Sprite, string)>();


    public PartyItemOptionsInputState(GameObject gameObject) : base(gameObject)
    {
        partyItem = gameObject.GetComponent<PartyItem>();
    }


    /// <summary>
    /// Returns the navigation saved by Enter, which is the default value until Enter has run on a
    /// slot with a Selectable.
    /// </summary>
    public Navigation GetMyNavigation()
    {
        return navigationOriginal;
    }

    public override void Enter()
    {

        if(partyItem == null)
        {
            return;
        }

        // The tooltip is opened only when SideToolTipManager has no current slot hero.
        if(SideToolTipManager.Instance.currentSlotHero == null)
        {
            partyItem.TooltipCall();
        }

        partyItem.SelectionFade();

        HotkeyManager.ShowHotkeyObjects(GameObject);
    
            
        if (partyItem.Selectable)
        {
            navigationOriginal = partyItem.Selectable.navigation;
            // With navigation set to None, the UI selection stays on this slot while ReceiveInput
            // reads the directional slot actions.
            partyItem.Selectable.navigation = new Navigation() {mode = Navigation.Mode.None};
        }

        if(!Cursor)
        {
            return;
        }

        // The father state's prompts are kept so Exit can redraw them on the shared cursor, also
        // for an empty slot.
        optionsOriginal = Cursor.CurrentOptions;

        // Empty slot: base.Enter is skipped, so the cursor keeps the father state's prompts and
        // the object is not reselected.
        if(!partyItem.ItemDataL)
        {
            return;
        }


        // Cancel comes first here; for example, with a game mode other than JKJK, selling allowed,
        // classic input active, a basic item and a shopkeeper available, the list reads Cancel,
        // SelectItemAnotherHero, SendBag, Sell, Shopkeeper.
        CursorOptions = new List<(Sprite, string)>()
            {
                (InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"),
            };

            if(WickedSaveManager.CurrentGameMode != "JKJK")
            {
                CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputSelectItemAnotherHero"));
            }

        CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputSendBag"));

        if (ShopSellPoint.CanSell())
        {
            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
        }

        // Unlike the father state, the shopkeeper prompt here also needs ClassicInput.Active,
        // while decorations get their prompt either way.
        if (partyItem.ItemDataL.IsDecoration)
        {
            CursorOptions.Add((ClassicInput.ShopkeeperSprite(), "InputXmas"));
        }

        else if (ClassicInput.Active && partyItem.ItemDataL.IsBasic && ShopkeeperController.ShopkeepersAvailable())
        {
            CursorOptions.Add((ClassicInput.ShopkeeperSprite(), "InputShopkeeper"));
        }


        // Cursor was handed in by the father state, so base.Enter reuses it and only pads and
        // redraws for these prompts.
        base.Enter();

    }

    /// <summary>
    /// base.Exit is not called, so the shared cursor is not dismissed; it is given back the father
    /// state's prompts instead.
    /// </summary>
    public override void Exit()
    {

        HotkeyManager.HideHotkeyObjects();
        partyItem.Unpick();

        if (partyItem.Selectable)
        {
            // Restoring is deferred through WaitEndFrame on InputManager's coroutine runner rather
            // than assigned at once.
            InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() => { partyItem.Selectable.navigation = navigationOriginal; }));
        }

        if(Cursor)
        {
            Cursor.SetUp(optionsOriginal);
        }
        
    }

    public override bool ReceiveInput(InputAction inputAction)
    {

        // Submit closes the options just as Cancel does.
        if(inputAction == InputManager.PlayerControls.ShopActions.Cancel || inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            InputManager.RemoveState(this);
            return true;
        }

        else if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
        {
            if (ShopBag.Instance.ReceivePartyItem(GameObject))
            {
                InputManager.RemoveState(this);
                if (Cursor)
                {
                    Cursor.Reset();
                }
            }
            return true;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
        {
            if (ShopSellPoint.Instance.SellItem(partyItem))
            {
                InputManager.RemoveState(this);
                if (Cursor)
                {
                    Cursor.Reset();
                }
            }

            return true;
        }

        else if (ClassicInput.Active && ClassicInput.IsShopkeeperKey(inputAction))
        {
            // On an empty slot the key is swallowed with no action.
            if (partyItem.ItemDataL)
            {
                if (partyItem.ItemDataL.IsDecoration)
                {
                    PartyItemInputState.XmasFlow(this, partyItem);
                }
                else
                {
                    PartyItemInputState.ShopkeeperFlow(this, partyItem);
                }
            }

            return true;
        }
        else
        {

            // Maps slot actions to hero indices: front 0, left 1, back 2, right 3, king 4.
            // Anything else keeps -1 and is still reported handled.
            int heroPos = -1;

            if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyFrontSlot)
                heroPos = 0;

            else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyLeftSlot)
                heroPos = 1;

            else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyBackSlot)
                heroPos = 2;

            else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyRightSlot)
                heroPos = 3;
            else if (inputAction == InputManager.PlayerControls.ShopActions.SetShopKeeper_King || inputAction == ClassicInput.King)
                heroPos = 4;

            if (heroPos == -1)
                return true;

            // Takes the first PartyHero hotkey whose Index matches; the result is null when none
            // does, and SendToSelectedHero ignores that.
            PartyHero selected = HotkeyManager.GetHotkeysOfType<PartyHero>()
                .FirstOrDefault(x => x.Index == heroPos);

            SendToSelectedHero(selected);  
            
            return true;
        }

    }


    /// <summary>
    /// Hands the item to the chosen hero. A missing hero or one without data leaves the state open,
    /// and an emptied slot just closes it. Consumables go through FilterDragInteraction as if
    /// dragged onto the hero, and other items go through ReceiveItem. Each path that acts closes
    /// this state and resets the cursor.
    /// </summary>
    private void SendToSelectedHero(PartyHero selected)
    {
        if(!selected || selected.HeroDataL == null)
        {
            return;
        }

        if(partyItem == null || partyItem.ItemDataL == null)
        {
            InputManager.RemoveState(this);

            if (Cursor)
            {
                Cursor.Reset();
            }
            return;
        }

        if (partyItem.ItemDataL.IsConsumable)
        {
            selected.FilterDragInteraction(partyItem.gameObject, false);

            InputManager.RemoveState(this);

            if (Cursor)
            {
                Cursor.Reset();
            }
            return;
        }

        selected.ReceiveItem(partyItem);

        InputManager.RemoveState(this);

        if (Cursor)
        {
            Cursor.Reset();
        }

    }


}
