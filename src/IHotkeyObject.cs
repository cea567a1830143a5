/*
 * Hotkey target that checks a selected GameObject and returns its Input System action.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public interface IHotkeyObject
{
    bool HotkeyCanReceive(GameObject selectedObject);
    InputAction GetHotkeyAction();
}
