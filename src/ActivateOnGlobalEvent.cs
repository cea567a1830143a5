/*
 * At start, activates this object (or the optional one) when the current global event matches the
 * chosen one; a false stateToSet inverts that result.
 */
using UnityEngine;

public class ActivateOnGlobalEvent : MonoBehaviour
{
    [SerializeField]
    private EventOptions chosenEvent = EventOptions.None;
    [SerializeField]
    private bool stateToSet = true;
    [SerializeField]
    private GameObject optionalGameObject;

    private void Start()
    {
        (optionalGameObject == null ? gameObject : optionalGameObject).SetActive(stateToSet == (EventSetter.Instance.Event == chosenEvent));
    }
}
