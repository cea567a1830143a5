/*
 * Shows a hero tooltip on hover, as the simpler trigger does, but also passes an
 * AttributeController taken from the live in-scene entity when one exists. OnEnable resolves the
 * hero data and entity each time the object is enabled, so hover uses whatever pairing existed at
 * that moment.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleTooltipTriggerHeroRuntime : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private int index;

    HeroDataRework heroDataRework;
    EntityController entityController;
    /// <summary>
    /// Prefers the entity's attributes and falls back to the hero data's; null when neither was
    /// resolved.
    /// </summary>
    public AttributeController GetAttributeController 
        => entityController ? 
        entityController.GetComponent<AttributeController>()
        : heroDataRework? heroDataRework.GetComponent<AttributeController>() : null;

    private void OnEnable()
    {
        if (index >= PartyData.Instance.HeroesRework.Count)
            return;

        PartyController partyController = PartyController.Instance;
        //exception to hero King
        if (index == 4)
        {
            heroDataRework = PartyData.Instance.HeroesRework[index];
            if (KingController.Instance != null)
                entityController = KingController.Instance.GetComponent<EntityController>();
            return;
        }
        // in editor, this will return the hero data only
        if (!partyController)
        {
            heroDataRework = PartyData.Instance.HeroesRework[index];
            return;
        }
        (int index, HeroDataRework heroDataRework, EntityController entityController) heroPair = partyController.PartyPairingList.Find(pairData => pairData.Item1 == index);
        heroDataRework = heroPair.heroDataRework;
        entityController = heroPair.entityController;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!ClassicTooltips.Enabled) 
            return;

        TooltipManager.Instance?.SetHeroRework(heroDataRework, GetAttributeController);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
            TooltipManager.Instance?.End();
    }

    //Needed to receive the drop assuming there is a draggable
    public void OnDrop(PointerEventData eventData)
    { 
    }
}
