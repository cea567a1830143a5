/*
 * Toggles a deity's selected overlay on click or submit and reports the index and new state to the
 * shrine overlay, but only while MythicData allows swapping.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DeityController : MonoBehaviour, ISubmitHandler
{
    public int Index;


    [SerializeField]
    public GameObject selectedOverlay;


    private bool state;

    public void Toggle() {
        if (!MythicData.CanSwap) {
            return;
        }

        state = !state;
        selectedOverlay.SetActive(state);
        ShrineOverlay.Instance?.SelectDeity(Index, state);
    }

    public void SelectJoystick() {
        Toggle();
    }

    /// <summary>
    /// Unlike Toggle, skips the swap check and does not notify the shrine.
    /// </summary>
    public void SetState(bool _state) {
        state = _state;
        selectedOverlay.SetActive(state);
    }

    public void OnSubmit(BaseEventData eventData) {
        Toggle();
    }
}
