/*
 * Turns horizontal directional input into clicks on one of two buttons: the right one for positive
 * x and the left one for negative x.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class ButtonOptionInputState : PointerStateBase
{
    private Button leftButton;
    private Button rightButton;
    
    public ButtonOptionInputState(GameObject gameObject, Button leftButton, Button rightButton) : base(gameObject)
    {
        this.leftButton  = leftButton;
        this.rightButton = rightButton;
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (inputAction != InputManager.PlayerControls.ShopActions.Directional)
            return false;

        Vector2 directional = inputAction.ReadValue<Vector2>();

        // A purely vertical input, with x of 0, is reported as unhandled.
        if (directional.x == 0)
            return false;

        // Only the sign of x counts, so a diagonal of (0.7, -0.7) clicks the right button.
        if (directional.x > 0)
        {
            rightButton.onClick?.Invoke();
        }
        else
        {
            leftButton.onClick?.Invoke();
        }

        return true;
    }
}
