// Generated from the game's input actions (PlayerControls.inputactions) in the shape of Unity Input System's C# class generator; only the maps and actions the scripts use.
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Owns one InputActionAsset built entirely in the constructor, with three maps: UI, ShopActions
/// and Combat. Each action is kept in a readonly field, and the three structs are views that hand
/// those fields out.
/// </summary>
public class PlayerControls : IDisposable
{
    /// <summary>
    /// Every map and action below belongs to this asset, so enabling or disabling it switches all
    /// three maps together.
    /// </summary>
    public InputActionAsset asset { get; }

    public PlayerControls()
    {
        // CreateInstance makes an in-memory asset that is not saved with the project; it lives
        // until Dispose destroys it.
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "PlayerControls";

        // UI
        m_UI = asset.AddActionMap("UI");
        // PassThrough skips the conflict resolution between controls, so the stick and the arrow
        // composite each report every change as it happens.
        m_UI_Navigate = m_UI.AddAction("Navigate", InputActionType.PassThrough, "<Gamepad>/leftStick");
        // The 2DVector composite folds four keys into one Vector2. In its default normalized mode,
        // Up plus Right gives about (0.71, 0.71) rather than (1, 1).
        m_UI_Navigate.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
        m_UI_Submit = m_UI.AddAction("Submit", InputActionType.Button, "<Keyboard>/enter");
        // A second binding on the same action: either Enter or the gamepad's south button performs
        // Submit.
        m_UI_Submit.AddBinding("<Gamepad>/buttonSouth");
        m_UI_Cancel = m_UI.AddAction("Cancel", InputActionType.Button, "<Keyboard>/escape");
        m_UI_Cancel.AddBinding("<Gamepad>/buttonEast");
        // Reads the mouse position in screen pixels, with a value on every movement.
        m_UI_Point = m_UI.AddAction("Point", InputActionType.PassThrough, "<Mouse>/position");
        // These PassThrough mouse buttons perform on both press and release, so a listener has to
        // read the value to tell them apart.
        m_UI_Click = m_UI.AddAction("Click", InputActionType.PassThrough, "<Mouse>/leftButton");
        m_UI_RightClick = m_UI.AddAction("RightClick", InputActionType.PassThrough, "<Mouse>/rightButton");
        m_UI_MiddleClick = m_UI.AddAction("MiddleClick", InputActionType.PassThrough, "<Mouse>/middleButton");
        m_UI_ScrollWheel = m_UI.AddAction("ScrollWheel", InputActionType.PassThrough, "<Mouse>/scroll");
        // These four actions and ScrollAnalog get no binding here, so they never trigger unless a
        // binding is added to them later.
        m_UI_NavigateZoneLeft = m_UI.AddAction("NavigateZoneLeft", InputActionType.Button);
        m_UI_NavigateZoneRight = m_UI.AddAction("NavigateZoneRight", InputActionType.Button);
        m_UI_PageUp = m_UI.AddAction("PageUp", InputActionType.Button);
        m_UI_PageDown = m_UI.AddAction("PageDown", InputActionType.Button);
        // Pause has only the gamepad Start button; Escape is bound to Cancel instead.
        m_UI_Pause = m_UI.AddAction("Pause", InputActionType.Button, "<Gamepad>/start");
        m_UI_ScrollAnalog = m_UI.AddAction("ScrollAnalog", InputActionType.Value);

        // ShopActions
        m_ShopActions = asset.AddActionMap("ShopActions");
        // Action has no keyboard binding, only the gamepad's south button.
        m_ShopActions_Action = m_ShopActions.AddAction("Action", InputActionType.Button, "<Gamepad>/buttonSouth");
        // The same keys as UI Cancel. While both maps are enabled, one press of Escape or East
        // performs both actions.
        m_ShopActions_Cancel = m_ShopActions.AddAction("Cancel", InputActionType.Button, "<Keyboard>/escape");
        m_ShopActions_Cancel.AddBinding("<Gamepad>/buttonEast");
        // As a Value action, Directional follows whichever of the stick or the arrow composite is
        // actuated most, rather than adding the two.
        m_ShopActions_Directional = m_ShopActions.AddAction("Directional", InputActionType.Value, "<Gamepad>/leftStick");
        m_ShopActions_Directional.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
        // Like the other ShopActions actions created without a path, Bag has no binding of its
        // own.
        m_ShopActions_Bag = m_ShopActions.AddAction("Bag", InputActionType.Button);
        m_ShopActions_Sell = m_ShopActions.AddAction("Sell", InputActionType.Button);
        m_ShopActions_OpenTooltip = m_ShopActions.AddAction("OpenTooltip", InputActionType.Button);
        // The combined shift control, so either Shift key performs the action.
        m_ShopActions_Shift = m_ShopActions.AddAction("Shift", InputActionType.Button, "<Keyboard>/shift");
        m_ShopActions_FastLevelUp = m_ShopActions.AddAction("FastLevelUp", InputActionType.Button);
        m_ShopActions_L1 = m_ShopActions.AddAction("L1", InputActionType.Button, "<Gamepad>/leftShoulder");
        m_ShopActions_R1 = m_ShopActions.AddAction("R1", InputActionType.Button, "<Gamepad>/rightShoulder");
        // The trigger is analog, but as a Button action it performs only once its actuation
        // crosses the button press point.
        m_ShopActions_R2 = m_ShopActions.AddAction("R2", InputActionType.Button, "<Gamepad>/rightTrigger");
        m_ShopActions_ChangeTabNextR1 = m_ShopActions.AddAction("ChangeTabNextR1", InputActionType.Button);
        m_ShopActions_SetPartyFrontSlot = m_ShopActions.AddAction("SetPartyFrontSlot", InputActionType.Button);
        m_ShopActions_SetPartyBackSlot = m_ShopActions.AddAction("SetPartyBackSlot", InputActionType.Button);
        m_ShopActions_SetPartyLeftSlot = m_ShopActions.AddAction("SetPartyLeftSlot", InputActionType.Button);
        m_ShopActions_SetPartyRightSlot = m_ShopActions.AddAction("SetPartyRightSlot", InputActionType.Button);
        // Pressing the right stick in performs this action.
        m_ShopActions_SetShopKeeper_King = m_ShopActions.AddAction("SetShopKeeper_King", InputActionType.Button, "<Gamepad>/rightStickPress");
        m_ShopActions_ShopAutoSelect = m_ShopActions.AddAction("ShopAutoSelect", InputActionType.Button);
        m_ShopActions_ShopQuickAction1 = m_ShopActions.AddAction("ShopQuickAction1", InputActionType.Button);
        m_ShopActions_ShopQuickAction2 = m_ShopActions.AddAction("ShopQuickAction2", InputActionType.Button);
        m_ShopActions_ShopkeeperAuto = m_ShopActions.AddAction("ShopkeeperAuto", InputActionType.Button);
        m_ShopActions_StartAutoSelect = m_ShopActions.AddAction("StartAutoSelect", InputActionType.Button);
        // A Value action with no binding reads as its default value.
        m_ShopActions_TabQuickSelectPC = m_ShopActions.AddAction("TabQuickSelectPC", InputActionType.Value);

        // Combat
        m_Combat = asset.AddActionMap("Combat");
        m_Combat_Move = m_Combat.AddAction("Move", InputActionType.Value, "<Gamepad>/leftStick");
        // Move follows whichever of the left stick or WASD is actuated most. The keys give the
        // same normalized diagonals as the arrow composites.
        m_Combat_Move.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
        // Arrows has only a keyboard composite and no gamepad path.
        m_Combat_Arrows = m_Combat.AddAction("Arrows", InputActionType.Value);
        m_Combat_Arrows.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
        // Gives a screen position, not a direction; turning it into an aim is up to the reader.
        // The gamepad counterpart gives the stick vector.
        m_Combat_RotateMouse = m_Combat.AddAction("RotateMouse", InputActionType.PassThrough, "<Mouse>/position");
        m_Combat_RotateController = m_Combat.AddAction("RotateController", InputActionType.Value, "<Gamepad>/rightStick");
        m_Combat_TankLeft = m_Combat.AddAction("TankLeft", InputActionType.Button, "<Gamepad>/leftShoulder");
        m_Combat_TankRight = m_Combat.AddAction("TankRight", InputActionType.Button, "<Gamepad>/rightShoulder");
        // The same mouse buttons as UI Click and RightClick. If the UI and Combat maps are both
        // enabled, one click performs actions in both.
        m_Combat_TankMouseLeft = m_Combat.AddAction("TankMouseLeft", InputActionType.Button, "<Mouse>/leftButton");
        m_Combat_TankMouseRight = m_Combat.AddAction("TankMouseRight", InputActionType.Button, "<Mouse>/rightButton");
    }

    /// <summary>
    /// Object.Destroy removes the asset at the end of the frame; the actions shouldn't be used
    /// after this call.
    /// </summary>
    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    /// <summary>
    /// New actions start disabled. This enables all three maps at once, including the overlapping
    /// bindings noted above.
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    // UI
    private readonly InputActionMap m_UI;
    /// <summary>
    /// Readonly: each action is assigned once in the constructor and never replaced.
    /// </summary>
    private readonly InputAction m_UI_Navigate;
    private readonly InputAction m_UI_Submit;
    private readonly InputAction m_UI_Cancel;
    private readonly InputAction m_UI_Point;
    private readonly InputAction m_UI_Click;
    private readonly InputAction m_UI_RightClick;
    private readonly InputAction m_UI_MiddleClick;
    private readonly InputAction m_UI_ScrollWheel;
    private readonly InputAction m_UI_NavigateZoneLeft;
    private readonly InputAction m_UI_NavigateZoneRight;
    private readonly InputAction m_UI_PageUp;
    private readonly InputAction m_UI_PageDown;
    private readonly InputAction m_UI_Pause;
    private readonly InputAction m_UI_ScrollAnalog;

    /// <summary>
    /// Holds only a reference to the owning instance, so copies are cheap and all see the same
    /// actions. A default-constructed value has a null wrapper and throws on any member.
    /// </summary>
    public struct UIActions
    {
        private PlayerControls m_Wrapper;
        public UIActions(PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction @Navigate => m_Wrapper.m_UI_Navigate;
        public InputAction @Submit => m_Wrapper.m_UI_Submit;
        public InputAction @Cancel => m_Wrapper.m_UI_Cancel;
        public InputAction @Point => m_Wrapper.m_UI_Point;
        public InputAction @Click => m_Wrapper.m_UI_Click;
        public InputAction @RightClick => m_Wrapper.m_UI_RightClick;
        public InputAction @MiddleClick => m_Wrapper.m_UI_MiddleClick;
        public InputAction @ScrollWheel => m_Wrapper.m_UI_ScrollWheel;
        public InputAction @NavigateZoneLeft => m_Wrapper.m_UI_NavigateZoneLeft;
        public InputAction @NavigateZoneRight => m_Wrapper.m_UI_NavigateZoneRight;
        public InputAction @PageUp => m_Wrapper.m_UI_PageUp;
        public InputAction @PageDown => m_Wrapper.m_UI_PageDown;
        public InputAction @Pause => m_Wrapper.m_UI_Pause;
        public InputAction @ScrollAnalog => m_Wrapper.m_UI_ScrollAnalog;
        /// <summary>
        /// Returns the UI map owned by the shared asset; changes to it show through every copy of
        /// this struct.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_UI; }
        /// <summary>
        /// Enables only the UI map and leaves the other maps in their current state.
        /// </summary>
        public void Enable() { Get().Enable(); }
    }
    /// <summary>
    /// Builds a fresh view on each read; nothing is cached.
    /// </summary>
    public UIActions @UI => new UIActions(this);

    // ShopActions
    private readonly InputActionMap m_ShopActions;
    private readonly InputAction m_ShopActions_Action;
    private readonly InputAction m_ShopActions_Cancel;
    private readonly InputAction m_ShopActions_Directional;
    private readonly InputAction m_ShopActions_Bag;
    private readonly InputAction m_ShopActions_Sell;
    private readonly InputAction m_ShopActions_OpenTooltip;
    private readonly InputAction m_ShopActions_Shift;
    private readonly InputAction m_ShopActions_FastLevelUp;
    private readonly InputAction m_ShopActions_L1;
    private readonly InputAction m_ShopActions_R1;
    private readonly InputAction m_ShopActions_R2;
    private readonly InputAction m_ShopActions_ChangeTabNextR1;
    private readonly InputAction m_ShopActions_SetPartyFrontSlot;
    private readonly InputAction m_ShopActions_SetPartyBackSlot;
    private readonly InputAction m_ShopActions_SetPartyLeftSlot;
    private readonly InputAction m_ShopActions_SetPartyRightSlot;
    private readonly InputAction m_ShopActions_SetShopKeeper_King;
    private readonly InputAction m_ShopActions_ShopAutoSelect;
    private readonly InputAction m_ShopActions_ShopQuickAction1;
    private readonly InputAction m_ShopActions_ShopQuickAction2;
    private readonly InputAction m_ShopActions_ShopkeeperAuto;
    private readonly InputAction m_ShopActions_StartAutoSelect;
    private readonly InputAction m_ShopActions_TabQuickSelectPC;

    /// <summary>
    /// Unlike UIActions and CombatActions this view has no Enable, so callers enable the map
    /// through Get().
    /// </summary>
    public struct ShopActionsActions
    {
        private PlayerControls m_Wrapper;
        public ShopActionsActions(PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction @Action => m_Wrapper.m_ShopActions_Action;
        public InputAction @Cancel => m_Wrapper.m_ShopActions_Cancel;
        public InputAction @Directional => m_Wrapper.m_ShopActions_Directional;
        public InputAction @Bag => m_Wrapper.m_ShopActions_Bag;
        public InputAction @Sell => m_Wrapper.m_ShopActions_Sell;
        public InputAction @OpenTooltip => m_Wrapper.m_ShopActions_OpenTooltip;
        public InputAction @Shift => m_Wrapper.m_ShopActions_Shift;
        public InputAction @FastLevelUp => m_Wrapper.m_ShopActions_FastLevelUp;
        public InputAction @L1 => m_Wrapper.m_ShopActions_L1;
        public InputAction @R1 => m_Wrapper.m_ShopActions_R1;
        public InputAction @R2 => m_Wrapper.m_ShopActions_R2;
        public InputAction @ChangeTabNextR1 => m_Wrapper.m_ShopActions_ChangeTabNextR1;
        public InputAction @SetPartyFrontSlot => m_Wrapper.m_ShopActions_SetPartyFrontSlot;
        public InputAction @SetPartyBackSlot => m_Wrapper.m_ShopActions_SetPartyBackSlot;
        public InputAction @SetPartyLeftSlot => m_Wrapper.m_ShopActions_SetPartyLeftSlot;
        public InputAction @SetPartyRightSlot => m_Wrapper.m_ShopActions_SetPartyRightSlot;
        public InputAction @SetShopKeeper_King => m_Wrapper.m_ShopActions_SetShopKeeper_King;
        public InputAction @ShopAutoSelect => m_Wrapper.m_ShopActions_ShopAutoSelect;
        public InputAction @ShopQuickAction1 => m_Wrapper.m_ShopActions_ShopQuickAction1;
        public InputAction @ShopQuickAction2 => m_Wrapper.m_ShopActions_ShopQuickAction2;
        public InputAction @ShopkeeperAuto => m_Wrapper.m_ShopActions_ShopkeeperAuto;
        public InputAction @StartAutoSelect => m_Wrapper.m_ShopActions_StartAutoSelect;
        public InputAction @TabQuickSelectPC => m_Wrapper.m_ShopActions_TabQuickSelectPC;
        /// <summary>
        /// Returns the shop map, for enabling, disabling or adding bindings.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_ShopActions; }
    }
    public ShopActionsActions @ShopActions => new ShopActionsActions(this);

    // Combat
    private readonly InputActionMap m_Combat;
    private readonly InputAction m_Combat_Move;
    private readonly InputAction m_Combat_Arrows;
    private readonly InputAction m_Combat_RotateMouse;
    private readonly InputAction m_Combat_RotateController;
    private readonly InputAction m_Combat_TankLeft;
    private readonly InputAction m_Combat_TankRight;
    private readonly InputAction m_Combat_TankMouseLeft;
    private readonly InputAction m_Combat_TankMouseRight;

    /// <summary>
    /// Same shape as UIActions, over the Combat map's eight actions.
    /// </summary>
    public struct CombatActions
    {
        private PlayerControls m_Wrapper;
        public CombatActions(PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction @Move => m_Wrapper.m_Combat_Move;
        public InputAction @Arrows => m_Wrapper.m_Combat_Arrows;
        public InputAction @RotateMouse => m_Wrapper.m_Combat_RotateMouse;
        public InputAction @RotateController => m_Wrapper.m_Combat_RotateController;
        public InputAction @TankLeft => m_Wrapper.m_Combat_TankLeft;
        public InputAction @TankRight => m_Wrapper.m_Combat_TankRight;
        public InputAction @TankMouseLeft => m_Wrapper.m_Combat_TankMouseLeft;
        public InputAction @TankMouseRight => m_Wrapper.m_Combat_TankMouseRight;
        public InputActionMap Get() { return m_Wrapper.m_Combat; }
        /// <summary>
        /// Enables only the Combat map; the UI map stays as it was, so shared mouse buttons can
        /// still reach both maps.
        /// </summary>
        public void Enable() { Get().Enable(); }
    }
    /// <summary>
    /// A new view on each read, bound to this instance's actions.
    /// </summary>
    public CombatActions @Combat => new CombatActions(this);
}
