using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InputManager : SerializedMonoBehaviour {
	[SerializeField]
	private Dictionary<DeviceType, Dictionary<HotkeyType, Sprite>> hotkeyDeviceDictionary = new Dictionary<DeviceType, Dictionary<HotkeyType, Sprite>>();

	public static GameObject SelectedGameObject;
	public static bool LockSelected = false;
	public static bool IsMouseActive = false;
	public static Action<bool> OnMouseModeChange;
	public static Action<DeviceType> OnDeviceChange;
	public static PlayerControls PlayerControls;

	public static List<Func<InputAction, bool>> PassthroughFuncs = new List<Func<InputAction, bool>>();

	private static List<FirstSelect> firstSelections = new List<FirstSelect>();
	private static List<InputStateBase> inputStates = new List<InputStateBase>();

	public static InputManager Instance;
	
	private static bool innerLockSelected;
	
	private string mouseLockPath = "MouseLockState";
	private bool mouseLocked = false;
	
	public Toggle mouseLock_Toggle;
	
	public static DeviceType LastDeviceUsed;
	bool debugArming;
	bool debugArmed;
	bool holdOpenedTooltip;

	// Input below this magnitude is treated as resting noise, not the player using the gamepad.
	private const float GAMEPAD_LOG_DEADZONE = 0.05f;
	// How far the pointer must travel from its resting spot (px) before it counts as the player controlling the mouse.
	private const float MOUSE_MOVE_THRESHOLD = 10f;
	// If the mouse hangs still this long, the small drift after it moved is settled and the resting spot is reanchored.
	private const float MOUSE_DRIFT_WINDOW = .35f;
	// Threshold test is screen (pixel) distance so it holds at any resolution; the pixel threshold
	// itself is unchanged, only its units are screen pixels instead of canvas units.
	private const float UI_REFERENCE_HEIGHT = 360f; // the height the px threshold was tuned against

	// Where the mouse was resting, and since when. Null until there is a baseline to compare against.
	private static Vector2? mouseAnchor;
	private static float mouseAnchorTime;

    void Awake() {
		if (Instance) {
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		DontDestroyOnLoad(gameObject);

		PlayerControls = new PlayerControls();
	}
    
	private IEnumerator Start() {
		PlayerControls.UI.Navigate.performed += JoystickEnabler;
		PlayerControls.UI.Point.performed += MouseEnabler;
		PlayerControls.UI.Click.performed += MouseEnabler;
		PlayerControls.UI.RightClick.performed += MouseEnabler;
		PlayerControls.UI.MiddleClick.performed += MouseEnabler;
		PlayerControls.UI.ScrollWheel.performed += MouseEnabler;

		PlayerControls.ShopActions.Directional.performed += ChangeMouseToKeyboard;
		PlayerControls.ShopActions.Get().actionTriggered += ShopAction;

		PlayerControls.Enable();

		// Classic Control Scheme lives in its own action set, so it
		// can't ride on the single shared `PlayerControls` instance above.
		ClassicInput.Init(ClassicShopAction);
		
		yield return new WaitForEndOfFrame();
		
		CheckMouseLockStateSave();
		
		if (mouseLock_Toggle) {
			mouseLock_Toggle.onValueChanged.AddListener(MouseLockFunctionToggle);
		}
		
		ActivateMouse();
		
		ShowJoystickUIMenu();

		if (Gamepad.current != null) {
			Debug.LogWarning("JOYSTICK DETECTED!");
		}
	}

	private void OnDestroy() {
		if (mouseLock_Toggle != null) {
			mouseLock_Toggle.onValueChanged.RemoveAllListeners();
		}
	}

	public static bool IsLastDeviceGamepad => LastDeviceUsed == DeviceType.GamepadGeneric || LastDeviceUsed == DeviceType.GamepadPlaystation || LastDeviceUsed == DeviceType.GamepadXbox;
	public static bool IsLastDeviceMouse => LastDeviceUsed == DeviceType.Mouse;

	private void OnEnable() {
		InputSystem.onEvent += OnInputEvent;
	}

	private void OnDisable() {
		InputSystem.onEvent -= OnInputEvent;
	}
	
	private void OnInputEvent(InputEventPtr eventPtr, InputDevice device) {
		// A keyboard event never pulls the device away from the mouse; the keyboard only takes
		// over through the ShopActions Directional binding.
		if (device == null || (device is Keyboard && LastDeviceUsed == DeviceType.Mouse)) {
			return;
		}

		if (device is Gamepad gamepad && !IsGamepadEventSignificant(eventPtr, gamepad)) {
			return;
		}

		// Mouse events fire every frame, even when the buttons stay released and the
		// scroll wheel stays at rest. Left alone they keep dragging the device away
		// from the gamepad, since SwitchDevice fires on every change. Drop the noise
		// first; a physical click, a real move or a real scroll still counts.
		if (device is Mouse mouse && !IsMouseEventSignificant(eventPtr, mouse)) {
			return;
		}

		// Order matters: DualShock and XInput are subclasses of Gamepad, so they must be tested
		// before the generic Gamepad case. Any other device type counts as the mouse.
		SwitchDevice(device switch {
			Mouse => DeviceType.Mouse, 
			Keyboard => DeviceType.Keyboard,
			UnityEngine.InputSystem.DualShock.DualShockGamepad => DeviceType.GamepadPlaystation,
			UnityEngine.InputSystem.XInput.XInputController => DeviceType.GamepadXbox,
			Gamepad => DeviceType.GamepadGeneric,
			_ => DeviceType.Mouse,
		});
	}

	// Whether a raw gamepad event is deliberate input rather than sticks, triggers and buttons at rest.
	private bool IsGamepadEventSignificant(InputEventPtr eventPtr, Gamepad gamepad) {
		Vector2 leftStick = ReadControl(gamepad.leftStick);
		Vector2 rightStick = ReadControl(gamepad.rightStick);
		float leftTrigger = ReadControl(gamepad.leftTrigger);
		float rightTrigger = ReadControl(gamepad.rightTrigger);
		ButtonControl[] buttons = { gamepad.buttonNorth, gamepad.buttonSouth, gamepad.buttonEast,
									 gamepad.buttonWest, gamepad.leftShoulder, gamepad.rightShoulder,
									 gamepad.leftStickButton, gamepad.rightStickButton, gamepad.startButton,
									 gamepad.selectButton, gamepad.dpad.up, gamepad.dpad.down,
									 gamepad.dpad.left, gamepad.dpad.right };

		bool sticksAtRest = leftStick.magnitude <= GAMEPAD_LOG_DEADZONE && rightStick.magnitude <= GAMEPAD_LOG_DEADZONE;
		bool triggersAtRest = leftTrigger <= GAMEPAD_LOG_DEADZONE && rightTrigger <= GAMEPAD_LOG_DEADZONE;
		// Buttons use a fixed .01 threshold instead of the stick deadzone, so any partial press
		// counts as input.
		bool buttonsAtRest = Array.TrueForAll(buttons, (ButtonControl b) => ReadControl(b) <= .01f);

		// Any single control outside its rest range makes the event significant.
		return !(sticksAtRest && triggersAtRest && buttonsAtRest);

		// Prefer the value carried by the event itself. Fall back to the device's current state only when
		// the control was not part of the event.
		TValue ReadControl<TValue>(InputControl<TValue> control) where TValue : struct {
			// A control missing from this event falls back to the device's live state, so a stick
			// still held from earlier keeps the gamepad event significant.
			if (control.ReadValueFromEvent(eventPtr, out TValue value)) {
				return value;
			}
			return control.ReadValue();
		}
	}

	// Take the mouse's current position as a fresh baseline: later moves are measured against it instead of
	// wherever the mouse happened to rest before.
	private static void SetMouseAnchor() {
		if (Mouse.current != null) {
			SetMouseAnchor(Mouse.current.position.ReadValue());
		}
	}

	private static void SetMouseAnchor(Vector2 position) {
		mouseAnchor = position;
		mouseAnchorTime = Time.unscaledTime;
	}

	// Does this pointer position count as the player reaching for the mouse. Only a move far enough
	// away from the resting spot does: small jitter near the anchor is ignored, and once the mouse has
	// settled the spot is reanchored.
	private static bool IsMouseMoveSignificant(Vector2 position) {
		// No baseline to compare against: take the move as real.
		if (mouseAnchor == null) {
			return true;
		}

		// Scale the pixel threshold by the screen height against the height it was tuned at, so it
		// means the same thing at any resolution.
		if (Vector2.Distance(position, mouseAnchor.Value) > MOUSE_MOVE_THRESHOLD * (Screen.height / UI_REFERENCE_HEIGHT)) {
			return true;
		}

		// Small drift that has lasted past the window becomes the new resting spot, so slow
		// creeping can never add up to cross the threshold.
		if (Time.unscaledTime - mouseAnchorTime > MOUSE_DRIFT_WINDOW) {
			SetMouseAnchor(position);
		}

		return false;
	}

	private static bool AnyMouseButtonOrScroll(Mouse mouse) {
		return mouse.leftButton.isPressed
		    || mouse.rightButton.isPressed
		    || mouse.middleButton.isPressed
		    || mouse.scroll.ReadValue() != Vector2.zero;
	}

	// Whether a raw mouse event is deliberate. A button press or a scroll is, and a position only
	// counts once the pointer has moved far enough from its resting spot (small movement is resting
	// jitter).
	private static bool IsMouseEventSignificant(InputEventPtr eventPtr, Mouse mouse) {
		bool Pressed(ButtonControl button) {
			// Only a button whose value is carried in this event and is above half counts. A
			// button that stays held but is absent from the event does not count.
			return button.ReadValueFromEvent(eventPtr, out float pressed) && pressed > .5f;
		}

		// With no anchor the mouse is already the active device, or nothing has set a baseline, so
		// every mouse event passes.
		if (mouseAnchor == null) {
			return true;
		}
		if (Pressed(mouse.leftButton) || Pressed(mouse.rightButton) || Pressed(mouse.middleButton)) {
			return true;
		}
		if (mouse.scroll.ReadValueFromEvent(eventPtr, out Vector2 scroll) && scroll != Vector2.zero) {
			return true;
		}
		// An event without a position value is not significant.
		return mouse.position.ReadValueFromEvent(eventPtr, out Vector2 position) && IsMouseMoveSignificant(position);
	}

	// Polling counterpart of IsMouseEventSignificant: the same judgement, read off the
	// current mouse state rather than an event.
	private static bool IsMouseSignificantNow() {
		Mouse mouse = Mouse.current;
		if (mouse == null || mouseAnchor == null) { // no mouse, or no resting baseline yet
			return true;
		}
		// Unlike the event check, held buttons and scroll are read from the live state, so a
		// button that stays held keeps every poll significant.
		return AnyMouseButtonOrScroll(mouse) || IsMouseMoveSignificant(mouse.position.ReadValue());
	}

	private void ChangeMouseToKeyboard(InputAction.CallbackContext context) {
		// Only a keyboard press made while on the mouse switches the device here; OnInputEvent
		// never does this for the keyboard.
		if (LastDeviceUsed != DeviceType.Mouse || context.control.device is not Keyboard) {
			return;
		}

		SwitchDevice(DeviceType.Keyboard);
	}

	private void SwitchDevice(DeviceType type) {
		// Repeated events from the same device do nothing, so OnDeviceChange fires only on a real
		// change.
		if (type == LastDeviceUsed) {
			return;
		}

		DeviceType oldDevice = LastDeviceUsed;
		LastDeviceUsed = type;

		if (type == DeviceType.Mouse) {
			// The mouse is in use: there is no resting spot to measure against.
			mouseAnchor = null;
		} else if (oldDevice == DeviceType.Mouse) { // leaving the mouse: remember where it rests so only a real move takes the device back.
			SetMouseAnchor();
		}
		OnDeviceChange?.Invoke(LastDeviceUsed);
	}

	private void CheckMouseLockStateSave() {
		// Only the key's presence is read, never its value. The key exists only while the toggle
		// is on, and then the cursor is left free (None) instead of Confined.
		mouseLocked = PlayerPrefs.HasKey(mouseLockPath);
		Cursor.lockState = mouseLocked ? CursorLockMode.None : CursorLockMode.Confined;

		if (mouseLock_Toggle) {
			mouseLock_Toggle.isOn = mouseLocked;
		}
	}

	private void MouseLockFunctionToggle(bool value) {
		mouseLocked = value;
		if (mouseLocked) {
			PlayerPrefs.SetInt(mouseLockPath, 1);
			Cursor.lockState = CursorLockMode.None;
		} else {
			PlayerPrefs.DeleteKey(mouseLockPath);
			Cursor.lockState = CursorLockMode.Confined;
		}
	}

	public enum GamePadComand {
		START, SELECT, SUBMIT, RESETCURSOR,
	}

	public void Pause(InputAction.CallbackContext callbackContext) {
		Pause();
	}
	
	public void Pause() {
		StartCoroutine(PauseRoutine());
	}

	IEnumerator PauseRoutine() {
		yield return new WaitForEndOfFrame();
		PauseMenu.Instance.Pause();
	}

	public static bool GamePadPressed(GamePadComand comand) {
		foreach (UnityEngine.InputSystem.Gamepad gamepad in Gamepad.all) {
			if (comand == GamePadComand.START && gamepad.startButton.wasPressedThisFrame) {
				return true;
			}
			
			// RESETCURSOR is South pressed with nothing selected, so the same press can report
			// both SUBMIT and RESETCURSOR.
			if (comand == GamePadComand.RESETCURSOR && gamepad.buttonSouth.wasPressedThisFrame && EventSystem.current.currentSelectedGameObject == null) {
				return true;
			}
			
			if (comand == GamePadComand.SELECT && gamepad.selectButton.wasPressedThisFrame) {
				return true;
			}
			
			if (comand == GamePadComand.SUBMIT && gamepad.buttonSouth.wasPressedThisFrame) {
				return true;
			}
		}
		
		return false;
	}

	public static bool EscapePressed() {
		// Keyboard.current is dereferenced without a null check, so these helpers need a keyboard
		// to be present.
		if (Keyboard.current.escapeKey.wasPressedThisFrame) {
			return true;
		}

		return false;
	}

	public static bool ShiftPressed() {
		if (Keyboard.current.shiftKey.wasPressedThisFrame) {
			return true;
		}

		return false;
	}

	public static bool AltPressed() {
		if (Keyboard.current.altKey.wasPressedThisFrame) {
			return true;
		}

		return false;
	}

	public static bool EnterPressed() {
		if (Keyboard.current.enterKey.wasPressedThisFrame) {
			return true;
		}

		return false;
	}

	public void GoToMainMenu() {
		if (ConfirmScreenManager.instance.IsScreenOpen()) {
			return;
		}

		// Gameplay and shop scenes open the pause menu, and the menu scene asks to end the game.
		// Any scene not listed goes through CallMenuRoutine.
		switch (SceneManager.GetActiveScene().name) {
			case "Menu":
				EndGameOnTrigger.instance.EndGameConfirm();
				break;

			case "Map":
				Pause();
				break;

			case "Duel Combat":
				Pause();
				break;

			case "Combat":
				Pause();
				break;
			case "Combat Deep":
				Pause();
				break;
			case "Combat Deep Zone":
				Pause();
				break;
			case "Combat Dreek":
				Pause();
				break;
			case "Combat Frost":
				Pause();
				break;
			case "Combat Frost Zone":
				Pause();
				break;
			case "Combat Halloween":
				Pause();
				break;
			case "Combat Koiland":
				Pause();
				break;
			case "Combat Owl":
				Pause();
				break;

			case "Shop Classic UI":
				Pause();
				break;
			case "Shop First Classic UI":
				Pause();
				break;
			case "Duel Shop Classic UI":
				Pause();
				break;
			case "Duel First Classic UI":
				Pause();
				break;

			case "SplashScreen": // prevent accidental close when "skipping" splashscreen
				break;

			default:
				StartCoroutine(CallMenuRoutine());
				break;
		}
	}

	private IEnumerator CallMenuRoutine() {
		yield return new WaitForEndOfFrame();
		// The warning is offered only when the navigation stack is down to its base screen;
		// otherwise nothing happens.
		if (NavigationManager.OnlyBaseScreen()) {
			yield return new WaitForEndOfFrame();
			WarningManager.SetMessage("LoopWarningDuelQuitShop");
			WarningManager.SetButtonCustom(() => {
				RunStateManager.SetRunReset(true);
				ReturnMainMenu();
			}, "button_duelResetRun");
			WarningManager.SetButtonCustom(ReturnMainMenu, "button_genericMenu");
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void ReturnMainMenu() {
		// Saving comes before the scene load, so progress is written while the current scene's
		// objects still exist.
		JustSaveButton.StaticSave();
		PauseMenu.Instance.ClosedMenuScreen();
		LevelLoader.Instance.GoToScene("Menu");
	}
	
	IEnumerator DebugArm() {
		debugArming = true;
		yield return new WaitForSeconds(2);
	}
	
	public void ShopAction(InputAction.CallbackContext callbackContext) {
		if (callbackContext.performed == false) {
			return;
		}

		// Classic Tooltips (mouse mode only): the standard tooltip and shift
		// bindings are swallowed here. Gamepad mode keeps the default hold binding.
		if (ClassicTooltips.Enabled && IsLastDeviceMouse) {
			if (callbackContext.action == PlayerControls.ShopActions.OpenTooltip || callbackContext.action == PlayerControls.ShopActions.Shift) {
				return;
			}
		}

		// With the classic Control Scheme on, its own action set handles the tooltip.
		if (ClassicInput.Active && callbackContext.action == PlayerControls.ShopActions.OpenTooltip) {
			return;
		}

		// A SetShopKeeper_King press starts the arming coroutine only once, because debugArming is
		// never cleared.
		if (!debugArming) {
			if (callbackContext.action == PlayerControls.ShopActions.SetShopKeeper_King) {
				StartCoroutine(DebugArm());
			}
		}
		
		if (debugArmed) {
			print("ShopAction 0 (callbackContext => " + callbackContext.action + ")");
		}
		
		DispatchShopAction(callbackContext.action);
	}

	/// <summary>Dispatches the Cancel action as if it had been pressed.</summary>
	public void DispatchCancel() {
		DispatchShopAction(PlayerControls.ShopActions.Cancel);
	}

	// Handles actions from the classic Control Scheme's action set. Its Bag action
	// is dispatched as the default set's Bag action.
	private void ClassicShopAction(InputAction.CallbackContext callbackContext) {
		// The advanced tooltip is a press-and-hold: show the tooltip while held,
		// hide it on release.
		if (callbackContext.action == ClassicInput.AdvancedTooltip) {
			AdvancedTooltipHold(callbackContext);
			return;
		}

		if (callbackContext.performed == false) {
			return;
		}

		// The classic Bag action is mapped to the default Bag action, so input states and
		// passthroughs only ever compare against PlayerControls actions.
		DispatchShopAction(callbackContext.action == ClassicInput.Bag ? PlayerControls.ShopActions.Bag : callbackContext.action);
	}

	private void AdvancedTooltipHold(InputAction.CallbackContext callbackContext) {
		// The hold only applies outside mouse mode.
		if (IsLastDeviceMouse) {
			return;
		}

		if (callbackContext.performed) {
			holdOpenedTooltip = true;
			DispatchShopAction(PlayerControls.ShopActions.OpenTooltip);
		} else if (callbackContext.canceled && holdOpenedTooltip) {
			holdOpenedTooltip = false;
			TooltipManager.Instance?.End();
		}
	}

	private void DispatchShopAction(InputAction action) {
		bool hasStates = inputStates.IsEmpty() == false;
		
		if (debugArmed) {
			print("ShopAction 1 (hasStates => " + (hasStates) + ")");
		}
		
		// Only the top state of the stack gets the action. When it declines, passthroughs get the
		// action next.
		if (hasStates) {
			int lastListIndex = inputStates.Count - 1;
			bool received = inputStates[lastListIndex].ReceiveInput(action);			
			
			if (received) {
				return;
			}			
		}

		if (debugArmed) {
			print("ShopAction 2");
		}

		if (ProcessPassthrough(action)) {
			return;
		}

		// While any state is on the stack, an action nobody handled is dropped rather than moving
		// the selection to the first selection.
		if (hasStates) {
			return;
		}

		if (debugArmed) {
			print("ShopAction 3");
		}
		
		SelectFirstSelection();
	}

	private bool ProcessPassthrough(InputAction inputAction) {
		// Registered passthroughs run in list order, the first to return true consumes the action,
		// and they run ahead of the built-in handlers below.
		foreach (Func<InputAction, bool> passthroughFunc in PassthroughFuncs) {
			if (passthroughFunc(inputAction)) {
				return true;
			}
		}

		// Cycle the swap slot; holding shift cycles backwards.
		if (inputAction == PlayerControls.ShopActions.ChangeTabNextR1 && ClassicSwapSlot.Instance) {
			bool backwards = Keyboard.current != null && Keyboard.current.shiftKey.isPressed;
			ClassicSwapSlot.Instance.Cycle(backwards ? -1 : 1);
			return true;
		}

		// Shopkeeper tabs swap only when no swap slot exists, because the swap slot takes
		// ChangeTabNextR1 above.
		if (inputAction == PlayerControls.ShopActions.SetShopKeeper_King && !ClassicSwapSlot.Instance && ShopkeeperController.ShopkeepersAvailable()) {
			ShopMenuTabSwapper.SwapIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers);
			return true;
		}

		// Cancel is handled in order: the side tooltip first, then closing all screens, and the
		// main-menu prompt only at the base screen.
		if (inputAction == PlayerControls.ShopActions.Cancel) {
			if (SideToolTipManager.Instance && SideToolTipManager.Instance.Panel.activeInHierarchy) {
				SideToolTipManager.Instance.CloseSideTooltip();
				return true;
			}

            if (ShopMenuTabSwapper.Instance && ShopMenuTabSwapper.Instance.CanCloseAll()) {
                // States are cleared before the screens close, so each state's Exit runs while its
                // UI is still there.
                ClearStates();
				
				ControllerCursorSelector.DismissAll();
                ShopMenuTabSwapper.Instance.CloseAll();

				// After the screens close, clear and restore the previous selection
				// at the end of the frame.
				GameObject oldSelected = EventSystem.current.currentSelectedGameObject;
				if (oldSelected && oldSelected.activeInHierarchy) {
					StartCoroutine(WickedExtensions.WaitEndFrame(() => {
						// Setting null before the old object forces the EventSystem to send fresh
						// select events instead of skipping an unchanged selection.
						EventSystem.current.SetSelectedGameObject(null);
						EventSystem.current.SetSelectedGameObject(oldSelected);
					}));
				}

				return true;
			}

			if (!WarningManager.Instance.IsShowing() && NavigationManager.OnlyBaseScreen()) {
				GoToMainMenu();
				return true;
			}
		}

		return false;
	}

	public static void AddState(InputStateBase inputState) {
		// While innerLockSelected is set, both pushing and popping states do nothing.
		if (innerLockSelected) {
			return;
		}

		// With LockSelected on, only a state marked IsStrongEnter is pushed. Any other state just
		// records its GameObject and its Enter never runs.
		if (LockSelected && !inputState.IsStrongEnter) {
			SelectedGameObject = inputState.GameObject;
		} else {
			inputStates.Add(inputState);
			inputState.Enter();
		}
	}

	public static void RemoveState(InputStateBase inputState) {
		if (innerLockSelected) {
			return;
		}

		// Removing a state that is not in the list does nothing, so calling it twice is harmless.
		if (!inputStates.Contains(inputState)) {
			return;
		}

		inputState.Exit();
		inputStates.Remove(inputState);
	}
	
	public static void RemoveCurrentState() {
		if (inputStates.IsEmpty()) {
			return;
		}
		
		int lastListIndex = inputStates.Count - 1;
		inputStates[lastListIndex].RemoveRecursive();
	}
	
	private void ShowJoystickUIMenu() {
		bool prevState = IsMouseActive;
		IsMouseActive = false;
		
		if (prevState == false) {
			return;
		}

		// Leaving mouse mode anchors the pointer, so only a real move brings mouse mode back.
		SetMouseAnchor();
		OnMouseModeChange?.Invoke(false);
	}

	private void MouseEnabler(InputAction.CallbackContext callbackContext) {
		// Mouse events fire every frame, even when the pointer has not moved, so take one
		// as real only when it really is the player reaching for the mouse.
		if (!IsMouseSignificantNow()) {
			return;
		}

		GlobalCursor.VirtualVisible = true;

		if (IsMouseActive == false) {
			ActivateMouse();
		}
	}

	private void JoystickEnabler(InputAction.CallbackContext callbackContext) {
		GlobalCursor.VirtualVisible = false;

		if (IsMouseActive) {
			ShowJoystickUIMenu();
		}
	}

	public void ClearStates() {
		// States are popped from the top down, so each Exit runs in the reverse order of Enter.
		while (inputStates.Count > 0) {
			int listCount = inputStates.Count - 1;
			inputStates[listCount].Exit();
			inputStates.RemoveAt(listCount);
		}
	}

	public static void SelectObject(GameObject gameObject, bool force = false) {
		SelectedGameObject = gameObject;
	}

	private void ActivateMouse() {
		// Entering mouse mode throws away every gamepad input state, cursor selector and tooltip,
		// even when the mouse was already active.
		ClearStates();
		ControllerCursorSelector.DismissAll();
		TooltipManager.Instance.End();

		bool prevState = IsMouseActive;
		IsMouseActive = true;
		// The anchor is cleared, so every mouse event counts while the mouse is active.
		mouseAnchor = null;
		GlobalCursor.VirtualVisible = true;

		if (prevState == false) {
			OnMouseModeChange?.Invoke(true);
		}
	}

	public static void AddFirstSelection(FirstSelect newSelect) {
		firstSelections.Add(newSelect);
	}
	
	public static void RemoveFirstSelection(FirstSelect newSelect) {
		if (firstSelections.IsEmpty()) {
			return;
		}
		
		int lastListIndex = firstSelections.Count - 1;
		// Only removing the top entry moves the selection. When the entries below it are
		// destroyed, they are dropped until a live one is found or the list is empty.
		bool isInUse = firstSelections[lastListIndex] == newSelect;
		firstSelections.Remove(newSelect);
		
		if (isInUse == false) {
			return;
		}
		
		if (firstSelections.IsEmpty()) {
			return;
		}
		
		do {
			int loopLastListIndex = firstSelections.Count - 1;
			FirstSelect loopNewFirstSelect = firstSelections[loopLastListIndex];

			if (loopNewFirstSelect != null && loopNewFirstSelect.gameObject) {
				SelectObject(loopNewFirstSelect.gameObject);
				break;
			}
			else {
				firstSelections.RemoveAt(firstSelections.Count - 1);
			}
		} while (firstSelections.IsEmpty() == false);
	}
	
	public static void SelectFirstSelection() {
		// The top entry is assumed to be alive here, unlike in RemoveFirstSelection.
		if (firstSelections.IsEmpty()) {
			return;
		}

		int lastListIndex = firstSelections.Count - 1;
		SelectObject(firstSelections[lastListIndex].gameObject);
		EventSystem.current.SetSelectedGameObject(firstSelections[lastListIndex].gameObject);
	}
	
	public static Vector3 GetMouseWorldPosition() {  //Takes the position of the mouse, turns it into world coords, and returns
		if (Mouse.current is null) {
			return Vector3.zero;
		}
		
		Vector2 mousePos = Mouse.current.position.ReadValue();
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.nearClipPlane));
		// Z is flattened to the 2D plane; the depth from nearClipPlane only feeds the projection.
		worldPos.z = 0f;
		return (worldPos);
	}

	// Returns the hotkey icon sprite for the last used device, or null if it isn't mapped.
	public static Sprite GetHotKeySprite(HotkeyType hotkeyType) {
		// A device with no mapped sprites returns null, the same as an unmapped hotkey.
		if (!Instance.hotkeyDeviceDictionary.TryGetValue(LastDeviceUsed, out Dictionary<HotkeyType, Sprite> keyboardDictionary)) {
			return null;
		}

		if (keyboardDictionary.TryGetValue(hotkeyType, out Sprite sprite)) {
			return sprite;
		}

		return null;
	}

	private void AddAllButtons(HotkeyType hotkeyType, Sprite xbox, Sprite playstation, Sprite steamDeck, Sprite keyboard, Sprite mouse) {
		print($"START Adding sprites for {hotkeyType}");

		(DeviceType device, Sprite icon)[] mappings = {
			(DeviceType.GamepadXbox, xbox),
			(DeviceType.GamepadPlaystation, playstation),
			(DeviceType.GamepadGeneric, steamDeck),
			(DeviceType.Keyboard, keyboard),
			(DeviceType.Mouse, mouse),
		};

		foreach (var (device, icon) in mappings) {
			// Null icons are skipped, so that device falls back to null in GetHotKeySprite.
			if (icon == null) {
				continue;
			}

			if (!hotkeyDeviceDictionary.ContainsKey(device)) {
				hotkeyDeviceDictionary.Add(device, new Dictionary<HotkeyType, Sprite>());
			}

			// TryAdd keeps the first sprite registered for a hotkey, and a later call never
			// replaces it.
			hotkeyDeviceDictionary[device].TryAdd(hotkeyType, icon);
		}
		print($"END Adding sprites for {hotkeyType}");
	}
}
