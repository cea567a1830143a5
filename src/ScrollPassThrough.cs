/*
 * Forwards scroll-wheel events on this element to the nearest ScrollRect among its ancestors, so
 * scrolling over this child still moves the enclosing list. The ancestor is found once in Awake
 * and is not looked up again if the object is reparented; if none is found, a warning is logged
 * and scroll events are dropped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class ScrollPassThrough : MonoBehaviour, IScrollHandler
{
    private ScrollRect _parentScrollRect;

    void Awake()
    {
        FindScrollRect();
    }

    void FindScrollRect()
    {
        Transform current = transform.parent;
        while (current != null)
        {
            _parentScrollRect = current.GetComponent<ScrollRect>();
            if (_parentScrollRect != null)
                break;

            current = current.parent;
        }

        if (_parentScrollRect == null)
        {
            Debug.LogWarning($"ScrollPassThrough on {gameObject.name} couldn't find a ScrollRect in its parents!");
        }
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (_parentScrollRect != null)
        {
            _parentScrollRect.OnScroll(eventData);
        }
    }
}
