/*
 * Sends both pointer hover and event-system selection to the owner's ChangeOption with this
 * element's fixed index, so either way of focusing picks the same option.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractionHeroSelector : MonoBehaviour, IPointerEnterHandler, ISelectHandler {

    [SerializeField] private InteractionNodeController owner;
    [SerializeField] private int index;

    public void OnPointerEnter(PointerEventData eventData) {
        SetAsSelected();
    }

    public void OnSelect(BaseEventData eventData) {
        SetAsSelected();
    }

    public void SetAsSelected() {
        owner.ChangeOption(index);
    }
}
