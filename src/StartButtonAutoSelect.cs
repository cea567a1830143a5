/*
 * Binds a shop input action, chosen by an inspector hotkey, to this UI button while it is enabled.
 * When the action fires, the button is either clicked directly (when pressButton is set and the
 * scene is a classic one) or made the selected object in both the custom InputManager and the
 * EventSystem. OnEnable and OnDisable resolve the action through the same lookup, so the handler
 * added on enable is removed again on disable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class StartButtonAutoSelect : MonoBehaviour
{
    [SerializeField] private HotkeyType hotkeyType = HotkeyType.QuickSelectR2;
    [SerializeField] private bool pressButton;

    private Button autoClickButton;

    private void Awake()
    {
        autoClickButton = GetComponent<Button>();
    }

    private void OnEnable()
    {
        var proKeyBind = GetProperKeyBind();
        proKeyBind.performed += SelectMe;
    }

    private void OnDisable()
    {
        var proKeyBind = GetProperKeyBind();
        proKeyBind.performed -= SelectMe;
    }
    
    /// <summary>
    /// Maps the serialized hotkey to its shop action. Only QuickSelectL2, QuickSelectR2 and the two
    /// left-container quick actions have a mapping; any other value throws, and because OnEnable
    /// calls this, enabling the component with such a value fails there.
    /// </summary>
    InputAction GetProperKeyBind()
    {
        return hotkeyType switch
        {
            HotkeyType.Submit => throw new NotImplementedException(),
            HotkeyType.Cancel => throw new NotImplementedException(),
            HotkeyType.QuickSelectL1 => throw new NotImplementedException(),
            HotkeyType.QuickSelectL2 => InputManager.PlayerControls.ShopActions.ShopAutoSelect,
            
            HotkeyType.QuickSelectR1 => throw new NotImplementedException(),
            HotkeyType.QuickSelectR2 => InputManager.PlayerControls.ShopActions.StartAutoSelect,
            
            HotkeyType.TabSwap => throw new NotImplementedException(),
            HotkeyType.TextScrollUp => throw new NotImplementedException(),
            HotkeyType.TextScrollDown => throw new NotImplementedException(),
            HotkeyType.LeftConatianerQuickAction1 => InputManager.PlayerControls.ShopActions.ShopQuickAction1,
            HotkeyType.LeftConatianerQuickAction2 => InputManager.PlayerControls.ShopActions.ShopQuickAction2,
            HotkeyType.Tooltip => throw new NotImplementedException(),
            HotkeyType.Sell => throw new NotImplementedException(),
            HotkeyType.SendToBag => throw new NotImplementedException(),
            HotkeyType.DirectionalAll => throw new NotImplementedException(),
            HotkeyType.DirectionalUp => throw new NotImplementedException(),
            HotkeyType.DirectionalDown => throw new NotImplementedException(),
            HotkeyType.DirectionalLeft => throw new NotImplementedException(),
            HotkeyType.DirectionalRight => throw new NotImplementedException(),
            HotkeyType.SendToKing => throw new NotImplementedException(), 
            _ => throw new NotImplementedException()
        };
    }
    
    
    
    private void SelectMe(InputAction.CallbackContext context)
    {
        // Clicking needs both the inspector flag and a classic scene; in every other case the
        // hotkey only moves selection.
        var shouldPressButton = pressButton && ClassicTooltips.IsClassicScene(gameObject.scene);
        // Ignored while the audio menu is open, and in selection mode also when this object is
        // already selected, so repeated presses do nothing.
        if (AudioMenuOpener.IsOpen || !shouldPressButton && InputManager.SelectedGameObject == gameObject)
            return;
        // Does nothing for an object that is not active in the hierarchy.
        if (!gameObject.activeInHierarchy)
            return;
        if (shouldPressButton)
        {
            autoClickButton?.onClick.Invoke();
            return;
        }
        
        // Clears the input manager's state before selecting, then mirrors the selection into the
        // EventSystem so both agree on the focused object.
        InputManager.Instance.ClearStates();
        InputManager.SelectObject(gameObject, false);
        EventSystem.current.SetSelectedGameObject(gameObject);
    }
}
