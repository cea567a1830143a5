/*
 * Roots a mutation selector for one party hero. SetUp attaches a MutationSelectionControllerRef to
 * the hero that points back here, and destroying the selector removes it. SetMutation writes
 * KrasisMutation into the assigned AttributeController and destroys the selector. SelectOwner
 * gives navigation focus back to the hero at the end of the frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MutationSelectionController : MonoBehaviour
{
    public AttributeController AttributeController;

    public Selectable FirstSelectable;

    private PartyHero partyHero;
    private MutationSelectionControllerRef selectionRef;

    public void SetUp(PartyHero partyHero)
    {
        this.partyHero = partyHero;
        selectionRef = partyHero.gameObject.AddComponent<MutationSelectionControllerRef>();
        selectionRef.MutationController = this;
    }

    private void OnDestroy()
    {
        if (selectionRef)
        {
            Destroy(selectionRef);
        }
    }

    public void SetMutation(int mutation)
    {
        // This attribute write is what shop sprite and stat listeners react to.
        AttributeController.SetAttribute("KrasisMutation", new AttributeValue(mutation));

        Destroy(gameObject);
    }

    public void SelectOwner()
    {
        // The coroutine runs on InputManager, so it still completes if this selector is destroyed
        // in the meantime.
        InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
        {
            EventSystem.current.SetSelectedGameObject(partyHero.gameObject);
        }));
    }
}
