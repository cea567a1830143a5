/*
 * Input state for a hero slot in the party. Enter builds cursor hints from the hero's data, and
 * ReceiveInput maps actions to tooltip, swap, item navigation, fast level-up, and the biomancer or
 * pet action. Submit pushes a PartyHeroSwapInputState that shares this state's cursor. The bag
 * actions remove this state and move UI selection to an item list after a delay. An empty slot,
 * with no HeroDataL, gets no hints and ignores all input.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PartyHeroInputState : PointerStateBase
{
    private PartyHero partyHero;

    public PartyHeroInputState(GameObject gameObject) : base(gameObject)
    {
        partyHero = gameObject.GetComponent<PartyHero>();
    }

    public override void Enter()
    {
        // A fresh list is built on each entry, so the hints reflect the hero's current tokens and
        // level.
        CursorOptions = new();

        if (partyHero.HeroDataL == null)
        {
            base.Enter();
            return;
        }

        CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"));
        CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputHeroBag"));

        // The Sell hint reads as full or incomplete depending on whether a full level-up is
        // possible or only some tokens can be spent; with neither, no Sell hint appears.
        if (HeroFastLevelUp.CanFastLevelUp(partyHero.HeroDataL))
        {
            CursorOptions.Add(
                (InputManager.GetHotKeySprite(HotkeyType.Sell), "InputFastLevelUp"));
        }
        else if (HeroFastLevelUp.HaveAnyTokenToUse(partyHero.HeroDataL))
        {
            CursorOptions.Add(
                (InputManager.GetHotKeySprite(HotkeyType.Sell), "InputFastLevelUpIncomplete"));
        }


        CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));
        // The biomancer hint takes precedence over the pet hint.
        if (CheckBiomancer())
        {
            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.SendToKing), "InputBiomancer"));
        }
        else if (partyHero.HeroDataL.Petable)
        {
            CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.SendToKing), "InputPet"));
        }

        base.Enter();
    }

    public override void Exit()
    {
        // Hides the hero items panel that the classic bag action fades in.
        if (partyHero.heroItems != null)
            partyHero.heroItems.Fader(false);
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (partyHero.HeroDataL == null)
            return false;

        // While a tutorial manager exists and tutorial inputs are off, every action is left
        // unhandled.
        if (TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial)
        {
            return false;
        }
        if (inputAction == InputManager.PlayerControls.ShopActions.OpenTooltip)
        {
            partyHero.ShowTooltip();
            return true;
        }

        if (inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            if (partyHero.Locked)
                partyHero.ShowTooltip();
            else
                InputManager.AddState(new PartyHeroSwapInputState(GameObject) { Cursor = Cursor });
            return true;
        }

        // This branch is checked before the general Bag branch, so with classic input and hero
        // items the bag opens the hero's items instead of the side tooltip.
        if (inputAction == InputManager.PlayerControls.ShopActions.Bag && ClassicInput.Active &&
            partyHero.heroItems)
        {
            partyHero.heroItems.Fader(true);
            InputManager.RemoveState(this);
            // Selecting the first item waits one frame after the fade-in starts.
            partyHero.StartCoroutine(WickedExtensions.Wait1Frame(
                () =>
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(partyHero.heroItems
                        .GetFirstItem().gameObject);
                }
            ));
            return true;
        }

        if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
        {
            partyHero.ShowTooltip();
            SideToolTipManager.Instance.ChangeTab(0);
            // The selection change, state removal and cursor reset all happen at end of frame,
            // while ItemNavigation is set immediately.
            InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
            {
                EventSystem.current.SetSelectedGameObject(SideToolTipManager.Instance.GetFirstItem().gameObject);
                InputManager.RemoveState(this);
                Cursor.Reset();
            }));
            SideToolTipManager.Instance.ItemNavigation = true;
            return true;
        }

        if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
        {
            // Token use is bracketed by StartWatchingLevelUp and StopWatchingLevelUp. Sell is
            // consumed even when no token can be spent.
            partyHero.StartWatchingLevelUp();
            if (HeroFastLevelUp.CanFastLevelUp(partyHero.HeroDataL))
            {
                HeroFastLevelUp.FastLevelUp(partyHero.HeroDataL);
                partyHero.LevelUpAux();
            }
            else if (HeroFastLevelUp.HaveAnyTokenToUse(partyHero.HeroDataL))
            {
                HeroFastLevelUp.UsePossibleTokens(partyHero.HeroDataL);
            }
            
            partyHero.StopWatchingLevelUp();
            partyHero.RefreshState();
            return true;
        }

        // Petable is required for both branches, including the biomancer one.
        if (inputAction == InputManager.PlayerControls.ShopActions.SetShopKeeper_King && partyHero.HeroDataL.Petable)
        {
            if (CheckBiomancer())
            {
                if (partyHero.TryGetComponent<MutationSelectionControllerRef>(out var mutation))
                {
                    OpenBiomancerOptions(mutation.MutationController);
                }
                else
                {
                    Debug.Log("FAIL");
                }
            }
            else
            {
                partyHero.PetTheDog();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for the biomancer at level 3 or higher whose KrasisMutation value, cast to int, is
    /// zero. For example, level 4 with value 0 passes, while level 2 or a non-zero value fails.
    /// </summary>
    private bool CheckBiomancer()
    {
        //If its biomancer
        if (partyHero.HeroDataL.ID != "biomancer")
            return false;

        //If is bigger or equal than level 3
        if (partyHero.HeroDataL.Level < 3)
            return false;

        //If he doesnt have a krasis already
        if ((int)partyHero.HeroDataL.GetComponent<AttributeController>().GetAttribute("KrasisMutation").Value != 0)
            return false;

        return true;
    }

    private void OpenBiomancerOptions(MutationSelectionController mutationSelectionController)
    {
        // Only moves UI selection to the mutation controller's first selectable at end of frame;
        // this state is not removed here.
        InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
        {
            EventSystem.current.SetSelectedGameObject(mutationSelectionController.FirstSelectable.gameObject);
        }));
    }
}
