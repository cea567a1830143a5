/*
 * Shows a controller cursor on whichever object holds UI selection. The cursor reference is
 * static, so every handler shares one cursor: it is requested on select and dismissed on deselect,
 * or when the selected handler is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(SimpleButtonSelector))]
public class CursorSelectionHandler : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Transform cursorAnchor;

    private static CursorController activeCursor;

    public void OnSelect(BaseEventData eventData)
    {
        if (activeCursor)
            ControllerCursorSelector.DismissCursor(activeCursor);

        // A new cursor is requested only when no live cursor is still referenced.
        if (activeCursor != null) return;

        if (cursorAnchor == null)
        {
            activeCursor = ControllerCursorSelector.RequestCursor(gameObject);
        }
        else
        {
            activeCursor = ControllerCursorSelector.RequestCursor(cursorAnchor.gameObject);
            if (activeCursor)
            {
                // The cursor is parented to the anchor and its local scale is reset to one, so it
                // follows the anchor and takes on the anchor's scale.
                activeCursor.transform.SetParent(cursorAnchor);
                activeCursor.transform.localScale = Vector3.one;
            }
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (activeCursor != null)
        {
            ControllerCursorSelector.DismissCursor(activeCursor);
            activeCursor = null;
        }
    }

    private void OnDisable()
    {
        // Only the handler whose object is selected dismisses the cursor, so disabling other
        // handlers leaves the shared cursor alone.
        if (activeCursor != null && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            ControllerCursorSelector.DismissCursor(activeCursor);
            activeCursor = null;
        }
    }
}
