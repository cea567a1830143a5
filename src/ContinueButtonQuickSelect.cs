using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

// Attach to a "Continue" button: while it is enabled, pressing R2 selects it.
public class ContinueButtonQuickSelect : MonoBehaviour
{
    private void OnEnable()
    {
        // OnDisable removes the same handler, so enabling and disabling repeatedly never stacks
        // subscriptions.
        InputManager.PlayerControls.ShopActions.R2.performed += Action;
    }

    private void OnDisable()
    {
        InputManager.PlayerControls.ShopActions.R2.performed -= Action;
    }

    private void Action(InputAction.CallbackContext callbackContext)
    {
        // Ignore the press while the audio menu is open, or when the button is already selected.
        if (AudioMenuOpener.IsOpen || InputManager.SelectedGameObject == gameObject) return;

        // Drop the current state, then pin focus to this continue button.
        InputManager.RemoveCurrentState();
        InputManager.SelectObject(gameObject);
        // With the classic shortcuts on, also select it on the EventSystem directly.
        if (ClassicInput.Active) EventSystem.current.SetSelectedGameObject(gameObject);
    }
}
