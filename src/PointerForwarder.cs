/*
 * Relays pointer enter, exit and drop events on this object to the assigned target controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerForwarder : MonoBehaviour,
IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
    /// <summary>
    /// Every handler calls into this directly, so it must be set.
    /// </summary>
    public xmasTreeController target;
    public void OnPointerEnter(PointerEventData e) => target.OnPointerEnter(e);
    public void OnPointerExit(PointerEventData e) => target.OnPointerExit(e);
    public void OnDrop(PointerEventData e) => target.OnDrop(e);
}
