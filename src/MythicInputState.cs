/*
 * Input state for a shrine whose behaviour depends on MythicData.CanSwap. When swapping is
 * allowed, Submit opens the shrine panel; otherwise the bag hotkey offers the first token display
 * to the ShrineController. Cursor hints are chosen at Enter to match.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MythicInputState : PointerStateBase
{
    private ShrineController shrineController;

    public MythicInputState(GameObject gameObject) : base(gameObject)
    {
        shrineController = gameObject.GetComponent<ShrineController>();
    }

    /// <summary>
    /// CanSwap is read here for the hints and again on each input, so handling follows its current
    /// value.
    /// </summary>
    public override void Enter()
    {
        if (MythicData.CanSwap)
        {
            CursorOptions = new()
            {
                (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
            };
        }
        else
        {
            CursorOptions = new()
            {
                (InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputShopkeeperToken"),
            };
        }

        base.Enter();
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (MythicData.CanSwap == false)
        {
            if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
            {
                // A refused token plays the PAIN sound; the bag action is consumed either way.
                if (shrineController.FilterDragInteraction(ShopTokenPanel.Instance.GetFirstDisplay()) == false)
                    AudioMenuOpener.Play(Data.SoundType.PAIN);
                return true;
            }
        }

        if (MythicData.CanSwap)
        {
            if (inputAction == InputManager.PlayerControls.ShopActions.Action)
            {
                ShrineVisual.Instance.OpenPanel();
                return true;
            }
        } 
        
        return false;
    }
}
