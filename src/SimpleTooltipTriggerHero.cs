/*
 * Shows the hero tooltip for the party slot at index while the pointer is over this object and
 * ends it on exit, both only when classic tooltips are on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleTooltipTriggerHero : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] public int index;

    public void OnPointerEnter(PointerEventData eventData)
    { 
        // Indices past the party's hero list are ignored, so empty slots show nothing.
        if (!ClassicTooltips.Enabled || index >= PartyData.Instance.HeroesRework.Count) 
            return;

        HeroDataRework heroDataRework = PartyData.Instance.HeroesRework[index];
        if (heroDataRework)
            TooltipManager.Instance?.SetHeroRework(heroDataRework);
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
