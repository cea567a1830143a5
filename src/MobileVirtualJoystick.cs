/*
 * Drives one on-screen stick from touch or mouse and writes its normalised deflection into a
 * static vector that other code can read. Each frame Update decides whether the canvas is visible,
 * then routes input to the touch path if a touchscreen exists and to the mouse path otherwise.
 * Both paths share one claimed pointer id per stick type, stored in JoystickTracker, so a movement
 * and a rotation instance can each own a different finger. The pointer handlers move the handle
 * graphic and update the static output.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class MobileVirtualJoystick : MonoBehaviour
{
    [SerializeField] private RectTransform joystickBase;
    [SerializeField] private RectTransform joystickHandle;
    [SerializeField] private float handleLimit = 50f;
    private Canvas canvas;
    /// <summary>
    /// Shared by every instance, so each Awake zeroes both outputs.
    /// </summary>
    public static Vector2 moveVirtualJoystick;
    public static Vector2 rotationVirtualJoystick;

    public Controler type;
    private Vector2 initialHandlePosition;
    private bool isTouching;

    /// <summary>
    /// Maps this instance's type onto the matching JoystickTracker slot, so the touch and mouse
    /// code can read and write the claimed id without branching.
    /// </summary>
    private int ActiveTouchId
    {
        get => type == Controler.HeroMovement ? JoystickTracker.MovementTouchId : JoystickTracker.RotationTouchId;
        set
        {
            if (type == Controler.HeroMovement)
                JoystickTracker.MovementTouchId = value;
            else
                JoystickTracker.RotationTouchId = value;
        }
    }


    public enum Controler
    {
        HeroMovement,
        HeroRotation,
    }
    
    private void Awake()
    {
        moveVirtualJoystick = Vector2.zero;
        rotationVirtualJoystick = Vector2.zero;
        canvas = GetComponentInParent<Canvas>();
        initialHandlePosition = joystickHandle.anchoredPosition;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        InputTypeManager.OnInputTypeChange -= UpdateInputType;
        JoystickTracker.Reset();
    }

    private void UpdateInputType(int type)
    {
    }

    private void Update()
    {
        // In Duel mode the canvas is hidden and input handling is skipped, so the static outputs
        // keep whatever values they last held.
        if (WickedSaveManager.CurrentGameMode == "Duel")
        {
            canvas.enabled = false;
            return;
        }

        // Only the mobile schemes have the sticks; on desktop, scheme 0 is arrows and controller.
        if (InputTypeManager.MobileInputs && InputTypeManager.Instance.inputType == InputType.Touch &&
            PauseMenu.Instance.GetMyState() != MenuState.main)
        {
            // Only canvas visibility depends on this test; input handling below still runs when
            // the canvas is hidden.
            canvas.enabled = true;
        }
        else
        {
            canvas.enabled = false;
        }

        if (Touchscreen.current != null)
        {
            HandleTouchInput();
        }
        else
        {
            HandleMouseInput();
        }
    }

    private void HandleTouchInput()
    {
        bool isAnyTouchActive = false;

        foreach (var touch in Touchscreen.current.touches)
        {
            int touchId = touch.touchId.ReadValue();
            TouchPhase phase = touch.phase.ReadValue();
            Vector2 pos = touch.position.ReadValue();

            // A touch claims the stick only if it begins over the base on this stick's half of the
            // screen and that stick has no claimed id (-1).
            if (phase == TouchPhase.Began && IsPointerOverHandle(pos))
            {
                if (type == Controler.HeroMovement && JoystickTracker.MovementTouchId == -1)
                {
                    JoystickTracker.MovementTouchId = touchId;
                    OnPointerDown(pos);
                }
                else if (type == Controler.HeroRotation && JoystickTracker.RotationTouchId == -1)
                {
                    JoystickTracker.RotationTouchId = touchId;
                    OnPointerDown(pos);
                }
            }

            // This runs after the claim check, so a touch that just began is marked active; its
            // Began phase is neither moved nor ended, so it is not dragged until a later frame.
            if (touchId == ActiveTouchId)
            {
                isAnyTouchActive = true;

                if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
                {
                    OnDrag(pos);
                }
                else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    OnPointerUp();
                    ActiveTouchId = -1;
                }
            }
        }

        // If the claimed id did not appear among this frame's touches, the stick is released so it
        // cannot stay stuck deflected.
        if (!isAnyTouchActive && ActiveTouchId != -1)
        {
            OnPointerUp();
            ActiveTouchId = -1;
        }
    }

    private void HandleMouseInput()
    {
        if (Mouse.current == null) return;

        Vector2 mousePosition = Mouse.current.position.ReadValue();

        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            if (IsPointerOverHandle(mousePosition))
            {
                // The mouse uses id 0 as its pseudo-touch, and the drag and release branches below
                // act only while that id is held.
                ActiveTouchId = 0;
                OnPointerDown(mousePosition);
            }
        }
        else if (Mouse.current.leftButton.isPressed)
        {
            if (ActiveTouchId == 0)
            {
                OnDrag(mousePosition);
            }
        }
        else if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            if (ActiveTouchId == 0)
            {
                OnPointerUp();
                ActiveTouchId = -1;
            }
        }
    }

    private bool IsPointerOverHandle(Vector2 pointerPosition)
    {
        // The value is multiplied by 0.5 below, so on a 1920 px wide screen the movement stick
        // accepts presses only at x up to 960 and the rotation stick only at x above 960.
        float halfScreenWidth = Screen.width;

        if (type == Controler.HeroMovement && pointerPosition.x > halfScreenWidth * 0.5f)
        {
            return false;
        }

        if (type == Controler.HeroRotation && pointerPosition.x <= halfScreenWidth * 0.5f)
        {
            return false;
        }

        // After the half-screen check, the press must also land inside the base rectangle.
        return RectTransformUtility.RectangleContainsScreenPoint(joystickBase, pointerPosition);
    }

    private void OnPointerDown(Vector2 pointerPosition)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform,
            pointerPosition,
            canvas.worldCamera,
            out localPoint
        );

        // On press the handle jumps to the pointer's point in canvas space; later drags place it
        // relative to its initial position instead.
        joystickHandle.anchoredPosition = localPoint;
        isTouching = true;
    }

    private void OnDrag(Vector2 pointerPosition)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform,
            pointerPosition,
            canvas.worldCamera,
            out localPoint
        );

        // The offset is measured from the base's anchored position and clamped to handleLimit;
        // with a limit of 50, an offset of (60, 80) has length 100 and becomes (30, 40).
        Vector2 handleOffset = localPoint - joystickBase.anchoredPosition;
        if (handleOffset.magnitude > handleLimit)
        {
            handleOffset = handleOffset.normalized * handleLimit;
        }

        joystickHandle.anchoredPosition = initialHandlePosition + handleOffset;

        if (type == Controler.HeroMovement)
        {
            // Dividing by the limit gives a vector of length at most 1, so (30, 40) becomes (0.6,
            // 0.8).
            moveVirtualJoystick = handleOffset / handleLimit;
        }

        if (type == Controler.HeroRotation)
        {
            rotationVirtualJoystick = handleOffset / handleLimit;
        }
    }

    private void OnPointerUp()
    {
        // Release snaps the handle back and zeroes only this stick's output.
        joystickHandle.anchoredPosition = initialHandlePosition;
        if (type == Controler.HeroMovement)
        {
            moveVirtualJoystick = Vector2.zero;
        }

        if (type == Controler.HeroRotation)
        {
            rotationVirtualJoystick = Vector2.zero;
        }

        isTouching = false;
    }

    /// <summary>
    /// Clears both claimed ids and both outputs when no finger is left in a phase other than Ended
    /// or Canceled. It reads Touchscreen.current without a null check, so it needs a touchscreen.
    /// </summary>
    private void CheckForReset()
    {
        bool anyFingerDown = false;

        foreach (var touch in Touchscreen.current.touches)
        {
            TouchPhase phase = touch.phase.ReadValue();
            if (phase != TouchPhase.Ended && phase != TouchPhase.Canceled)
            {
                anyFingerDown = true;
                break;
            }
        }

        if (!anyFingerDown)
        {
            JoystickTracker.Reset();
            moveVirtualJoystick = Vector2.zero;
            rotationVirtualJoystick = Vector2.zero;
        }
    }
}
