/*
 * One clickable mutation choice inside the mutation selector. Its image follows the current combat
 * zone. Selecting it by navigation pushes an input state, plays a navigation sound and shows a
 * tooltip. A pointer press passes its mutation number to the controller, which stores it and
 * closes the selector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MutationSelection : MonoBehaviour, IPointerDownHandler, ISelectHandler, IPointerEnterHandler, IPointerExitHandler, IDeselectHandler
{
    [SerializeField]
    private MutationSelectionController mutationSelectionController;

    [SerializeField]
    private AttributeController attributeController;

    [SerializeField]
    private TooltipColumnOrder tooltipColumnOrder;

    [SerializeField]
    private int mutation = 1;

    [SerializeField]
    private Image mutationImage;

    [SerializeField]
    private List<Sprite> mutationSprites = new();

    private BiomancerMutationInputState inputState;

    private void Awake()
    {
        inputState = new BiomancerMutationInputState(gameObject, mutationSelectionController);
    }

    private void Start()
    {
        int spriteIndex = 0;

        // Forest and any unlisted zone keep sprite 0. The other zones use indices 1 to 4.
        switch (CombatManager.Instance.Zone.zoneId)
        {
            case ZoneId.Frost:
                spriteIndex = 1;
                break;

            case ZoneId.Deep:
                spriteIndex = 2;
                break;

            case ZoneId.Koiland:
                spriteIndex = 3;
                break;

            case ZoneId.Dreek:
                spriteIndex = 4;
                break;
        }

        mutationImage.sprite = mutationSprites.SafeIndex(spriteIndex);
    }

    public virtual void OnSelect(BaseEventData eventData)
    {
        InputManager.AddState(inputState);

        AudioMenuOpener.Play(Data.SoundType.NAVIGATE_MENU);
        ShowTooltip();
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        InputManager.RemoveState(inputState);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        SelectMutation();
    }

    public void SelectMutation()
    {
        // The input state is removed before SetMutation destroys the selector.
        InputManager.RemoveState(inputState);

        mutationSelectionController.SetMutation(mutation);

        TooltipManager.Instance?.End();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering during a drag shows no tooltip.
        if (eventData.dragging)
        {
            return;
        }

        TooltipManager.Instance?.BasicSetup();
        TooltipManager.Instance?.SetHeroWithPreset(null, tooltipColumnOrder, attributeController);

        // With classic tooltips, the hero preset set above is the tooltip. Otherwise the side
        // tooltip describes the mutation.
        if (!ClassicTooltips.Enabled)
        {
            ShowTooltip();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance?.End();
    }

    public void ShowTooltip()
    {
        if (ClassicTooltips.Enabled)
        {
            // Classic tooltips are placed at this option's position, which a navigation selection
            // needs because no pointer is involved.
            TooltipManager.SetControllerPosition(transform.position);
            TooltipManager.Instance?.SetHeroWithPreset(null, tooltipColumnOrder, attributeController);

            return;
        }

        SideToolTipManager.Instance.SetUpBiomancerMutation(mutation);
    }
}
