/*
 * Scrolls a ScrollRect vertically while an analog scroll or page action is held. The input
 * callbacks only store a direction, and Update applies it every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ScrollAutoLoop : MonoBehaviour
{
   [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float scrollSpeed = 2f;

    private Coroutine loopRoutine;
    
    private Vector2 stickInput = Vector2.zero;

    private void OnEnable()
    {
        // Subscribing on enable and unsubscribing on disable keeps callbacks from reaching a
        // disabled component.
        InputManager.PlayerControls.UI.ScrollAnalog.performed += OnStickInput;
        InputManager.PlayerControls.UI.ScrollAnalog.canceled  += OnStickInput;
        InputManager.PlayerControls.UI.PageUp.performed += OnStickInputUp;
        InputManager.PlayerControls.UI.PageDown.performed += OnStickInputDown;
        InputManager.PlayerControls.UI.PageUp.canceled += ResetInput;
        InputManager.PlayerControls.UI.PageDown.canceled += ResetInput;
    
    }
    
    private void OnDisable()
    {
        // Stops the loop coroutine if one is running, so it does not resume on the next enable.
        if (loopRoutine != null)
        {
            StopCoroutine(loopRoutine);
            loopRoutine = null;
        }
        InputManager.PlayerControls.UI.ScrollAnalog.performed -= OnStickInput;
        InputManager.PlayerControls.UI.ScrollAnalog.canceled  -= OnStickInput;
        InputManager.PlayerControls.UI.PageUp.performed -= OnStickInputUp;
        InputManager.PlayerControls.UI.PageDown.performed -= OnStickInputDown;
        InputManager.PlayerControls.UI.PageUp.canceled -= ResetInput;
        InputManager.PlayerControls.UI.PageDown.canceled -= ResetInput;
    }

    private void Update()
    {
        if (stickInput != Vector2.zero)
        {
            // The step is y × scrollSpeed × deltaTime × 6; with speed 2 at 60 fps and y = 1 it is
            // about 0.2 of the range per frame, clamped to 0..1.
            float newValue = scrollRect.verticalNormalizedPosition + stickInput.y * scrollSpeed * Time.deltaTime * 6f;
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(newValue);
        }
    }

    private void OnStickInput(InputAction.CallbackContext context)
    {
        stickInput = context.ReadValue<Vector2>();
    }


    private void OnStickInputUp(InputAction.CallbackContext context)
    {
        // Page up and down act like a full stick push in that direction.
        stickInput = new Vector2(0, 1);
    }

    private void OnStickInputDown(InputAction.CallbackContext context)
    {
        stickInput = new Vector2(0, -1);
    }
    private void ResetInput(InputAction.CallbackContext context)
    {
        // Releasing either page key stops scrolling, even if the analog stick is still held.
        stickInput = new Vector2(0, 0);
    }



    /// <summary>
    /// Loops forever. It jumps to the top, waits 1 s, moves down at scrollSpeed per second until it
    /// reaches 0, pins the position there, waits 2 s, then repeats.
    /// </summary>
    IEnumerator AutoScrollLoop()
    {
        while (true)
        {
            scrollRect.verticalNormalizedPosition = 1f;
            yield return new WaitForSeconds(1f);

            while (scrollRect.verticalNormalizedPosition > 0f)
            {
                scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
                yield return null;
            }

            scrollRect.verticalNormalizedPosition = 0f;
            yield return new WaitForSeconds(2f);
        }
    }
}
