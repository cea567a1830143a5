/*
 * Turns player input into movement and rotation calls on the MovementController, using one of
 * several schemes picked by moveType. OnEnable hooks the combat actions: mouse-style input
 * switches moveType to the type InputTypeManager reports, and controller-style input resets it to
 * -1. SetMoveType also swaps which of two indicator objects is shown. Each unpaused Update reads
 * the current action values and dispatches by platform and moveType, and non-zero movement raises
 * OnPlayerMoveInput. The first Move action hides a tutorial prompt once.
 */
using System;
using System.Linq;
using UnityEngine;
using BRAVETOR.Utilities;
using UnityEngine.InputSystem;

public class PlayerInputMovement : MonoBehaviour
{
    [SerializeField]
    private GameObject bolinhas;

    [SerializeField]
    private GameObject setinha;

    /// <summary>
    /// Raised on frames with movement input, not on every Update.
    /// </summary>
    public static Action OnPlayerMoveInput;
    MovementController movementController;
    PlayerControls.CombatActions combatActions;
    /// <summary>
    /// -1 is the default scheme. On desktop any value other than -1, 1, 2 and 3 falls to the
    /// mouse-rotate scheme, while on mobile only 0 and 1 do anything.
    /// </summary>
    int moveType = -1;
    private Vector2 lastTouchPosition = Vector2.zero;

    #region virtual joystick
    /// <summary>
    /// World-space distance a touch must be from the player before TouchToMove moves it; closer
    /// touches only rotate.
    /// </summary>
    private float DeadZoneMoveTouch = 2f;
    #endregion

    PlayerControls playerInput;

    void Awake()
    {
        movementController = gameObject.GetComponentPlugged<MovementController>();
        // The component owns its own PlayerControls instance, enabled here and disabled in
        // OnDestroy.
        playerInput = new PlayerControls();
        playerInput.Enable();
        combatActions = playerInput.Combat;
    }

    private void OnEnable()
    {
        // Handlers added here are removed in OnDisable so they do not pile up across enable
        // cycles.
        InputTypeManager.OnInputTypeChange += SetMoveType;

        combatActions.Move.performed += FirstMove;

        combatActions.RotateMouse.performed += SetMouse;
        combatActions.TankMouseLeft.performed += SetMouse;
        combatActions.TankMouseRight.performed += SetMouse;

        combatActions.RotateController.performed += SetController;
        combatActions.TankLeft.performed += SetController;
        combatActions.TankRight.performed += SetController;

        combatActions.Enable();
    }

    private void OnDisable()
    {
        InputTypeManager.OnInputTypeChange -= SetMoveType;

        combatActions.RotateMouse.performed -= SetMouse;
        combatActions.TankMouseLeft.performed -= SetMouse;
        combatActions.TankMouseRight.performed -= SetMouse;

        combatActions.RotateController.performed -= SetController;
        combatActions.TankLeft.performed -= SetController;
        combatActions.TankRight.performed -= SetController;
    }

    private void FirstMove(InputAction.CallbackContext _)
    {
        FindFirstObjectByType<TutorialInput>()?.Hide();
        // Unsubscribes itself so the tutorial prompt is hidden only on the first movement.
        combatActions.Move.performed -= FirstMove;
    }

    private void SetMouse(InputAction.CallbackContext _)
    {
        // Mouse input restores the scheme chosen in InputTypeManager, while controller input falls
        // back to -1.
        SetMoveType(InputTypeManager.Instance.inputType);
    }

    private void SetController(InputAction.CallbackContext _)
    {
        SetMoveType(-1);
    }

    void OnDestroy()
    {
        playerInput.Disable();
    }

    void Update()
    {
        // Nothing is read or sent to the controller while paused.
        if (HelperExtras.GameIsPaused) return;

        //If it's on mobile
        if (InputTypeManager.MobileInputs)
        {
            switch (moveType)
            {
                //Eight Joystick
                case 0:
                    MoveVirtualJoystick();
                    RotateControllerVirtualJoystick();
                    break;

                //Houseki
                case 1:
                    TouchToMove();
                    break;
            }
        }
        else
        {
            //Controller
            switch (moveType)
            {
                //Default – Moving with WASD/ABXY and rotating with Mouse/Joystick
                case -1:
                    Move(true);
                    RotateController();

                    //rotate it
                    if (combatActions.TankLeft.IsPressed())
                    {
                        TankRotateLeft();
                    }
                    else if (combatActions.TankRight.IsPressed())
                    {
                        TankRotateRight();
                    }
                    break;

                //PC – This mode rotates the character, and advances it in the direction it is pointing. If you want to block, you need to enable this control scheme and simply look away from the attack.
                default:
                    Move(true);
                    MouseRotate();
                    break;

                //Tank Mechanical
                case 1:
                    // Tank scheme: movement reads only the Move action, and the arrows turn the
                    // character to face their direction.
                    Move(false);
                    RotateArrows();

                    //rotate it, controller and mouse also
                    if (combatActions.TankMouseLeft.IsPressed())
                    {
                        TankRotateLeft();
                    }
                    else if (combatActions.TankMouseRight.IsPressed())
                    {
                        TankRotateRight();
                    }

                    break;

                //Mouse
                case 2:
                    // Vertical arrow input moves along the facing; with no vertical arrow input,
                    // only the Move action is used.
                    Vector2 arrows = combatActions.Arrows.ReadValue<Vector2>();

                    if (arrows.y > 0f)
                    {
                        MoveForward();
                    }
                    else if (arrows.y < 0f)
                    {
                        MoveBackward();
                    }
                    else
                    {
                        Move(false);
                    }

                    //rotate it
                    if (arrows.x < 0f || combatActions.TankMouseLeft.IsPressed())
                    {
                        TankRotateLeft();
                    }
                    else if (arrows.x > 0f || combatActions.TankMouseRight.IsPressed())
                    {
                        TankRotateRight();
                    }
                    break;

                case 3:
                    // Faces the mouse cursor and moves with the tank mouse buttons.
                    MoveAndLook();
                    break;
            }
        }
    }

    private void SetMoveType(int type)
    {
        moveType = type;

        // Schemes 0 and 3 show setinha and hide bolinhas; every other value does the opposite.
        switch (moveType)
        {
            //Arrows and controller
            case 0:
            case 3:
                bolinhas.SetActive(false);
                setinha.SetActive(true);
                break;

            default:
                bolinhas.SetActive(true);
                setinha.SetActive(false);
                break;
        }
    }

    private void Move(bool allowArrows = false)
    {
        // Move and Arrows are summed and then normalised. (1,0) plus (0,1) gives (0.71,0.71), and
        // (1,0) plus (1,0) gives (1,0), so holding both does not double speed.
        var playerMove = combatActions.Move.ReadValue<Vector2>();
        if (allowArrows)
        {
            playerMove += combatActions.Arrows.ReadValue<Vector2>();
        }

        // A zero input is still passed on so the controller receives the stop; only the event is
        // skipped.
        movementController.Move(playerMove.normalized);

        if (playerMove == Vector2.zero) return;

        OnPlayerMoveInput?.Invoke();
    }

    private void MoveVirtualJoystick(bool allowArrows = false)
    {
        // The virtual joystick value is passed on without normalising.
        var playerMove = MobileVirtualJoystick.moveVirtualJoystick;
        movementController.Move(playerMove);
        if (playerMove == Vector2.zero) return;

        OnPlayerMoveInput?.Invoke();
    }

    private void TouchToMove()
    {
        var move = Vector2.zero;
        float distance = 0;

        // With no touchscreen or no touches the player is stopped.
        if (UnityEngine.InputSystem.Touchscreen.current == null || UnityEngine.InputSystem.Touchscreen.current.touches.Count <= 0)
        {
            movementController.Move(Vector2.zero);
            return;
        }

        // Takes the first touch that has not ended.
        var touch = UnityEngine.InputSystem.Touchscreen.current.touches.Where(X => X.phase.ReadValue() != UnityEngine.InputSystem.TouchPhase.Ended).FirstOrDefault();
        if (touch.phase.ReadValue() == UnityEngine.InputSystem.TouchPhase.Began ||
            touch.phase.ReadValue() == UnityEngine.InputSystem.TouchPhase.Moved ||
            touch.phase.ReadValue() == UnityEngine.InputSystem.TouchPhase.Stationary)
        {
            lastTouchPosition = touch.position.ReadValue();
            // The screen point is projected at the camera's near clip plane, and the distance is
            // measured in x and y only.
            Vector3 worldPos = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(lastTouchPosition.x, lastTouchPosition.y, UnityEngine.Camera.main.nearClipPlane));
            distance = Vector2.Distance(new Vector2(worldPos.x, worldPos.y), new Vector2(movementController.gameObject.transform.position.x, movementController.gameObject.transform.position.y));
            move = ((Vector2)worldPos - (Vector2)movementController.gameObject.transform.position).normalized;
        }

        // A touch 1.5 units away turns the player toward it without calling Move; at 3 units it
        // both moves and turns.
        if (distance > DeadZoneMoveTouch)
        {
            movementController.Move(move);
        }
        movementController.Rotate(move);

        // The event fires for any touch direction, even inside the dead zone.
        if (move != Vector2.zero)
        {
            OnPlayerMoveInput?.Invoke();
        }
    }

    private void RotateController()
    {
        var playerMove = combatActions.RotateController.ReadValue<Vector2>();
        movementController.Rotate(playerMove);
    }

    private void RotateControllerVirtualJoystick()
    {
        var playerMove = MobileVirtualJoystick.rotationVirtualJoystick;
        movementController.Rotate(playerMove);
    }

    private void RotateArrows()
    {
        var playerMove = combatActions.Arrows.ReadValue<Vector2>();
        movementController.Rotate(playerMove);
    }

    private void TankRotateLeft()
    {
        // Targets a quarter turn counterclockwise from the root's current z angle; while the
        // button is held, the target is recomputed every frame from the new angle.
        movementController.RotateAngle(transform.root.eulerAngles.z + 90f);
    }

    private void TankRotateRight()
    {
        movementController.RotateAngle(transform.root.eulerAngles.z - 90f);
    }

    private void MoveForward()
    {
        // The root's right vector is the facing direction, so forward movement follows the current
        // rotation.
        movementController.Move((Vector2)transform.root.right);
        OnPlayerMoveInput?.Invoke();
    }

    private void MoveBackward()
    {
        movementController.Move((Vector2)(-transform.root.right));
        OnPlayerMoveInput?.Invoke();
    }

    private void MoveAndLook()
    {
        var target = UnityEngine.Camera.main.ScreenToWorldPoint(
            combatActions.RotateMouse.ReadValue<Vector2>());

        // The depth from ScreenToWorldPoint is dropped so the direction lies in the 2D plane.
        target.z = 0;

        var direction = movementController.transform.position.DirectionTo(target);
        movementController.Rotate(direction);

        // Left mouse moves forward and right moves backward; with neither held, Move is not called
        // this frame.
        if (combatActions.TankMouseLeft.IsPressed())
        {
            MoveForward();
        }
        else if (combatActions.TankMouseRight.IsPressed())
        {
            MoveBackward();
        }
    }

    void MouseRotate()
    {
        // Same aiming as MoveAndLook, without movement.
        var target = Camera.main.ScreenToWorldPoint(
            combatActions.RotateMouse.ReadValue<Vector2>());

        target.z = 0;

        var direction = movementController.transform.position.DirectionTo(target);
        movementController.Rotate(direction);
    }
}
