/*
 * Input state for a cooker shopkeeper. The bag hotkey hands the first token display from
 * ShopTokenPanel to the CookerController, and left or right switches to the previous or next
 * shopkeeper. A coroutine started on the cooker sets readyFlag, so directional input is ignored
 * for 0.025 seconds after each Enter.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CookerInputState : PointerStateBase
{
    private          CookerController cookerController;
    /// <summary>
    /// Set to false on each Enter and to true by the delayed callback; while it is false, only the
    /// Bag action can be handled.
    /// </summary>
    private          bool             readyFlag;

    public CookerInputState(GameObject gameObject) : base(gameObject)
    {
        cookerController = gameObject.GetComponent<CookerController>();
        this.Offset      = new UnityEngine.Vector3(0, 0);
    }

    public override void Enter()
    {
        CursorOptions = new()
        {
            (InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputShopkeeperToken"),
            (InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputShopkeeperSwap"),
            (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift")
        };

        readyFlag = false;
        cookerController.StartCoroutine(WickedExtensions.WaitXSeconds(() => { readyFlag = true; }, 0.025f));
        base.Enter();
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
        {
            var firstDisplay = ShopTokenPanel.Instance.GetFirstDisplay();
            // A refused object plays the PAIN sound; Bag is reported as handled either way.
            if (cookerController.ReceiveShopObject(firstDisplay) == false)
                AudioMenuOpener.Play(Data.SoundType.PAIN);
            return true;
        } 
        
        
        if (readyFlag == false)
            return false;
        
        if (inputAction == InputManager.PlayerControls.ShopActions.Directional)
        {
            Vector2 directional = inputAction.ReadValue<Vector2>();

            // Once ready, a zero-x input is consumed rather than reported as unhandled.
            if (directional.x == 0)
                return true;

            // Only the frame of the press acts, so holding a direction switches just one
            // shopkeeper.
            if (!inputAction.WasPressedThisFrame()) return true;

            InputManager.RemoveState(this);
            if (directional.x > 0)
            {
                ShopkeeperController.Instance.Next();
            }
            else
            {
                ShopkeeperController.Instance.Previous();
            }

            return true;
        }


        return false;
    }
}
