/*
 * Input state for a merchant shopkeeper. The bag hotkey offers the first token display from
 * ShopTokenPanel to the MerchantController, and left or right moves to the previous or next
 * shopkeeper. Directional input is held back for 0.025 seconds after each Enter, until a coroutine
 * on the merchant sets readyFlag.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MerchantInputState : PointerStateBase
{
    private          MerchantController merchantController;
    /// <summary>
    /// Cleared on every Enter and set by the delayed callback; until then, every action other than
    /// Bag goes unhandled.
    /// </summary>
    private          bool               readyFlag;

    public MerchantInputState(GameObject gameObject) : base(gameObject)
    {
        merchantController = gameObject.GetComponent<MerchantController>();
        this.Offset        = new UnityEngine.Vector3(0, 0);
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
        merchantController.StartCoroutine(WickedExtensions.WaitXSeconds(() => { readyFlag = true; }, 0.025f));
        base.Enter();
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
        {
            var firstDisplay = ShopTokenPanel.Instance.GetFirstDisplay();
            // When the merchant refuses the object the PAIN sound plays; the Bag action counts as
            // handled in both cases.
            if (merchantController.ReceiveShopObject(firstDisplay) == false)
                AudioMenuOpener.Play(Data.SoundType.PAIN);
            return true;
        } 
        
        
        if (readyFlag == false)
            return false;
        
        if (inputAction == InputManager.PlayerControls.ShopActions.Directional)
        {
            Vector2 directional = inputAction.ReadValue<Vector2>();

            // After the delay, input with zero x is swallowed here instead of being passed on.
            if (directional.x == 0)
                return true;

            // Only the press frame acts, so a held direction moves just one shopkeeper.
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
