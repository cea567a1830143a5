using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// All classic-tooltip keyboard shortcuts in one place. Alt, Shift (or Select) force the
// advanced tooltip. Nothing is bound globally: the map follows the ClassicTooltips setting,
// is enabled only on classic-tooltip scenes, and the clashing gamepad stick binding is
// swapped away from InputManager while it is on.
public static class ClassicInput
{
    private const string KingStickPath = "<Gamepad>/rightStickPress";

    // Every binding below is keyboard-only or gamepad-only.
    private static InputActionMap map;

    public static InputAction King { get; private set; }
    public static InputAction Bag { get; private set; }
    public static InputAction AdvancedTooltip { get; private set; }

    /// <summary>
    /// True only after Init has run and while the current scene enables the map.
    /// </summary>
    public static bool Active => map != null && map.enabled;

    /// <summary>
    /// The regular Shift action always counts, while the classic bindings count only while the map
    /// is active.
    /// </summary>
    public static bool AdvancedHeld =>
        InputManager.PlayerControls.ShopActions.Shift.IsPressed() || (Active && AdvancedTooltip.IsPressed());

    // R1 also counts as the send-to-shopkeeper press while the tooltips are on.
    public static bool IsShopkeeperKey(InputAction action)
    {
        return action == InputManager.PlayerControls.ShopActions.SetShopKeeper_King
            || (Active && action == InputManager.PlayerControls.ShopActions.R1);
    }

    public static Sprite ShopkeeperSprite()
    {
        // The R1 icon is shown only when the classic map is active and the gamepad was the last
        // device used; otherwise the normal send-to-shopkeeper icon is shown.
        Sprite gamepadIcon = Active && InputManager.IsLastDeviceGamepad
            ? InputManager.GetHotKeySprite(HotkeyType.QuickSelectR1)
            : null;
        return gamepadIcon ? gamepadIcon : InputManager.GetHotKeySprite(HotkeyType.SendToShopKeeper);
    }

    public static void Init(Action<InputAction.CallbackContext> onTriggered)
    {
        // Calling Init again replaces the old map, so earlier callbacks are not kept.
        if (map != null)
        {
            if (map.enabled)
            {
                InputAction stickPress = InputManager.PlayerControls.ShopActions.SetShopKeeper_King;
                int bindingIndex = stickPress.GetBindingIndex(null, KingStickPath);
                if (bindingIndex >= 0) stickPress.RemoveBindingOverride(bindingIndex);
            }
            map.Disable();
            map.Dispose();
        }

        map = new InputActionMap("ClassicShop");
        King = map.AddAction("King", type: InputActionType.Button, binding: "<Keyboard>/x");
        // The same stick press is bound on InputManager's SetShopKeeper_King, and Refresh silences
        // it there while this map is on.
        King.AddBinding(KingStickPath);
        Bag = map.AddAction("Bag", type: InputActionType.Button, binding: "<Keyboard>/b");
        AdvancedTooltip = map.AddAction("AdvancedTooltip", type: InputActionType.Button, binding: "<Keyboard>/alt");
        AdvancedTooltip.AddBinding("<Keyboard>/shift");
        AdvancedTooltip.AddBinding("<Gamepad>/select");
        map.actionTriggered += onTriggered;

        // Remove first so repeated Init calls never register the handler twice.
        SceneManager.activeSceneChanged -= OnActiveSceneChanged;
        SceneManager.activeSceneChanged += OnActiveSceneChanged;
        Refresh(SceneManager.GetActiveScene());
    }

    // Enabled only while a classic-tooltip scene is active. Toggling the map also swaps the
    // stick binding away from InputManager when the shortcuts take over and back again.
    private static void OnActiveSceneChanged(Scene previousScene, Scene scene)
    {
        Refresh(scene);
    }

    private static void Refresh(Scene scene)
    {
        bool enable = ClassicTooltips.Enabled && ClassicTooltips.IsClassicScene(scene);
        // This early return keeps the override from being applied or removed twice.
        if (enable == map.enabled) return;

        InputAction stickPress = InputManager.PlayerControls.ShopActions.SetShopKeeper_King;
        // A result of -1 means that action has no stick binding, so there is nothing to swap.
        int bindingIndex = stickPress.GetBindingIndex(null, KingStickPath);
        if (enable)
        {
            map.Enable();
            if (bindingIndex >= 0) stickPress.ApplyBindingOverride(bindingIndex, ""); // override to empty = disabled
        }
        else
        {
            map.Disable();
            if (bindingIndex >= 0) stickPress.RemoveBindingOverride(bindingIndex);
        }
    }
}
