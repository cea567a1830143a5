using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// When the panel is disabled while the current EventSystem selection is one
/// of its children, the selection is moved back to the first selection.
/// </summary>
public class AutoCollapsablePanel : MonoBehaviour
{
    /// <summary>
    /// Only a selection inside this panel is moved; a selection elsewhere stays put when the panel
    /// hides.
    /// </summary>
    private void OnDisable()
    {
        var current = EventSystem.current?.currentSelectedGameObject;
        if (current == null || !current.transform.IsChildOf(transform)) return;

        InputManager.SelectFirstSelection();
    }
}
