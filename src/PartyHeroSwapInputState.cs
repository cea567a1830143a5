/*
 * Input state active while a party hero is picked for moving or selling. Enter fades the hero,
 * shows hints on registered hotkey objects that accept it, turns off the hero's UI navigation and
 * swaps the shared cursor's hints; Exit undoes each of these. ReceiveInput drops the pick on
 * Cancel or Action, sells on Sell, and on a slot action hands the hero to the PartyHero whose
 * Index matches the slot. Without a PartyHero on the GameObject, every method does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PartyHeroSwapInputState : InputStateBase
{
    /// <summary>
    /// Optional: when it is null, the hints are left alone, while the fade and the navigation
    /// change still apply.
    /// </summary>
    public                 CursorController                  Cursor;
    private                PartyHero                         partyHero;
    private                Navigation                        navigationOriginal;
    private                List<(Sprite, string)> optionsOriginal = new();

    public PartyHeroSwapInputState(GameObject gameObject) : base(gameObject)
    {
        if (gameObject)
        {
            partyHero = gameObject.GetComponent<PartyHero>();
        }
    }

    public override void Enter()
    {
        if (partyHero == null)
            return;

        if (!ClassicInput.Active)
            partyHero.ShowTooltip();
        partyHero.Fade();

        HotkeyManager.ShowHotkeyObjects(GameObject);


        navigationOriginal = partyHero.Selectable.navigation;
        // Mode None stops UI navigation from moving selection away from the hero while it is
        // picked.
        partyHero.Selectable.navigation = new Navigation() { mode = Navigation.Mode.None };

        if (!Cursor)
            return;
        // Kept so that Exit can put the previous hints back.
        optionsOriginal = Cursor.CurrentOptions;
        var options = new List<(Sprite, string)>();

        options.Add((InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"));
        if (!partyHero.Locked && ShopSellPoint.CanSell())
            options.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
        options.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputSelectSpot"));

        Cursor.SetUp(options);
    }

    public override void Exit()
    {
        if (partyHero == null)
            return;
        HotkeyManager.HideHotkeyObjects();
        partyHero.Unpick();

        // Navigation is restored at end of frame, so it stays off for the rest of the frame in
        // which the state is left.
        partyHero.StartCoroutine(WickedExtensions.WaitEndFrame(() => { partyHero.Selectable.navigation = navigationOriginal; }));
        if (!Cursor)
            return;
        Cursor.SetUp(optionsOriginal);
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (partyHero == null)
            return false;
        if (inputAction == InputManager.PlayerControls.ShopActions.Cancel ||
            inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            // Action also ends the pick, so the same button that started it in PartyHeroInputState
            // drops it.
            InputManager.RemoveState(this);
            return true;
        }

        // A locked hero can only be dropped, and every other action goes unhandled.
        if (partyHero.Locked)
            return false;
        if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
        {
            // During the USE_AUTO_LEVEL tutorial, Sell is consumed without selling.
            if (TutorialFlow.Instance.tutorialType == TutorialFlow.TutorialType.USE_AUTO_LEVEL)
            {
                return true;
            }

            ShopSellPoint.Instance.SellHero(partyHero);
            partyHero.Unpick();
            InputManager.RemoveState(this);
            if (Cursor)
            {
                Cursor.Reset();
            }

            return true;
        }

        // Slot actions map to indices: front 0, left 1, back 2, right 3; -1 means no slot action
        // arrived.
        int heroPos = -1;
        if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyFrontSlot)
        {
            heroPos = 0;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyLeftSlot)
        {
            heroPos = 1;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyBackSlot)
        {
            heroPos = 2;
        }
        else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyRightSlot)
        {
            heroPos = 3;
        }

        // Actions that are not slot actions are still reported as handled.
        if (heroPos == -1)
            return true;

        var allHeroes = HotkeyManager.GetHotkeysOfType<PartyHero>();
        // Targets are the registered hotkey objects that are PartyHero. SetPartyBackSlot, for
        // example, picks the one with Index 2.
        var selected = allHeroes.FirstOrDefault(x => x.Index == heroPos);

        // An empty slot, or the hero's own slot, just drops the pick.
        if (selected == null || selected == partyHero)
        {
            partyHero.Unpick();
            InputManager.RemoveState(this);
            return true;
        }

        // The target processes this hero through FilterDragInteraction. After the state is
        // removed, UI selection moves to the target at end of frame.
        selected.FilterDragInteraction(GameObject, false);
        InputManager.RemoveState(this);
        if (Cursor)
        {
            Cursor.Reset();
        }
        InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
        {
            EventSystem.current.SetSelectedGameObject(selected.gameObject);
        }));


        return true;
    }
}
