/*
 * Two input states for a hero offered in the shop. ShopHeroInputState shows Select, an optional
 * Sell and Shift prompts below the hero; it opens the tooltip, sells directly, or pushes
 * ShopHeroOptionsInputState sharing its cursor. The options state fades the hero, shows hotkeys,
 * disables UI navigation on the hero's Selectable and swaps in its own prompts, then sends the
 * hero to the party slot picked by a directional action. Its Exit restores the navigation and the
 * saved prompts. Tutorials and locked heroes block most input.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopHeroInputState : PointerStateBase
{
    ShopHero shopHero;

    public ShopHeroInputState(GameObject gameObject) : base(gameObject)
    {
        shopHero = gameObject.GetComponent<ShopHero>();
        // Places the cursor 0.25 units below the hero; base.Enter passes Offset when it requests
        // the cursor.
        Offset = new Vector3(0, -0.25f);
    }

    public override void Enter()
    {

        CursorOptions = new List<(Sprite, string)>();
        
        if (shopHero.HeroDataL != null)
        {
            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"));

            // The Sell prompt appears only under the same two conditions that ReceiveInput checks
            // before selling.
            if (shopHero.canAutoSell && ShopSellPoint.CanSell())
            {
                CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
            }

            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));
        }

        base.Enter();
    }

    /// <summary>
    /// Empty override: base.Exit is not called, so the cursor is not dismissed and no tooltip is
    /// hidden when this state is left.
    /// </summary>
    public override void Exit()
    {

    }

    public override bool ReceiveInput(InputAction inputAction)
    {

        // During a tutorial, input is rejected unless the tutorial allows it.
        if(TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial)
        {
            return false;
        }

        if (shopHero == null)
        {
            return false;
        }

        if (shopHero.HeroDataL == null)
        {
            return false;
        }

        // The tooltip still works on a locked hero, because the lock check comes after it and
        // blocks only submit and sell.
        if (inputAction == InputManager.PlayerControls.ShopActions.OpenTooltip)
        {
            shopHero.ShowTooltip();
            return true;
        }


        if(shopHero.Locked)
        {
            return false;
        }


        if (inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            InputManager.AddState(new ShopHeroOptionsInputState(GameObject)
            {
                FatherState = this,
                Cursor = Cursor,
            });
            return true;
        }


        if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
        {


            //if hero is marked for autosell and selling is possible
            if (shopHero.canAutoSell && ShopSellPoint.CanSell())
            {
                ShopSellPoint.Instance.DirectSellHero(shopHero);
            }

            // Sell is consumed even when the hero cannot be sold.
            return true;
        }

        return false;
    }


}


/// <summary>
/// Derives from InputStateBase, so it keeps its own Cursor field, never requests or dismisses a
/// cursor, and draws prompts with Cursor.SetUp directly, without PointerStateBase padding.
/// </summary>
public class ShopHeroOptionsInputState : InputStateBase
{
    public CursorController Cursor;
    ShopHero shopHero;
    Navigation navigationOriginal;
    List<(Sprite, string)> optionsOriginal = new List<(Sprite, string)>();

    public ShopHeroOptionsInputState(GameObject gameObject) : base(gameObject)
    {

        shopHero = gameObject.GetComponent<ShopHero>();

    }

    public override void Enter()
    {
        if (shopHero == null)
        {

            return;
        }

        // A locked hero gets no fade, hotkeys or navigation change.
        if(shopHero.Locked)
        {
            return;
        }

        if (!ClassicInput.Active)
        {
            shopHero.ShowTooltip();
        }
        shopHero.Fade();

        HotkeyManager.ShowHotkeyObjects(GameObject);

        navigationOriginal = shopHero.Selectable.navigation;
        // Navigation set to None keeps the UI selection on the hero while directional actions pick
        // a party slot.
        shopHero.Selectable.navigation = new Navigation() { mode = Navigation.Mode.None };

        if (!Cursor)
        {
            return;
        }

        // Saved so Exit can redraw the father state's prompts on the shared cursor.
        optionsOriginal = Cursor.CurrentOptions;



        var newOptions = new List<(Sprite, string)>
        {
            (InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"),
        };

            // With selling allowed and a game mode other than JKJK, the prompts read Cancel, Sell,
            // SelectSpot.
            if(shopHero.canAutoSell && ShopSellPoint.CanSell())
            {
                newOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
            }
            if(WickedSaveManager.CurrentGameMode != "JKJK")
            {
                newOptions.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputSelectSpot"));
            }

            Cursor.SetUp(newOptions);

    }

    public override void Exit()
    {

        if(!shopHero)
        {
            return;
        }
        HotkeyManager.HideHotkeyObjects();

        shopHero.Unpick();

        // Navigation is restored later through WaitEndFrame rather than at once.
        InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(()=> { shopHero.Selectable.navigation = navigationOriginal; }));

        if(Cursor)
        {
            Cursor.SetUp(optionsOriginal);
        }
    }

    public override bool ReceiveInput(InputAction inputAction)
    {

        if(shopHero == null)
        {
            return false;
        }

        if (inputAction == InputManager.PlayerControls.ShopActions.Cancel || inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            InputManager.RemoveState(this);
            return true;
        }

        // When selling is not possible, Sell falls through to the slot mapping below, matches no
        // slot and returns false.
        if (ShopSellPoint.CanSell() && shopHero.canAutoSell)
        {
            if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
            {
                if (ShopSellPoint.Instance.DirectSellHero(shopHero))
                {
                    InputManager.RemoveState(this);
                    if (Cursor)
                    {
                        Cursor.Reset();
                    }
                }
                return true;
            }
        }

        // Only the four party slots map here, 0 to 3; there is no king index as in the party item
        // options, and any other input returns false.
        int heroPos = -1;

        if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyFrontSlot)
            heroPos = 0;

        else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyLeftSlot)
            heroPos = 1;

        else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyBackSlot)
            heroPos = 2;

        else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyRightSlot)
            heroPos = 3;

        if (heroPos == -1)
            return false;

        PartyHero selected = HotkeyManager.GetHotkeysOfType<PartyHero>()
            .FirstOrDefault(x => x.Index == heroPos);

        // No hero hotkey at that index, so the input is handled but the options stay open.
        if(!selected)
        {return true;}

        // Passes the shop hero to the party hero as if dropped there by drag, then closes the
        // options and resets the cursor.
        selected.FilterDragInteraction(shopHero.gameObject, false);

        InputManager.RemoveState(this);

        if (Cursor)
        {
            Cursor.Reset();
        }
        return true;

    }


}
