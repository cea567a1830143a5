/*
 * Refreshes the image of the party hero shown by the shop tooltip: once in Start for the current
 * hero, if there is one, and again each time the tooltip's hero changes.
 */
using UnityEngine;

public class KingSpriteChangerShop : MonoBehaviour
{
    [SerializeField]
    private Sprite xmasSkin;
    [SerializeField]
    private Sprite jkjkSkin;

    HeroDataRework heroData;
    TooltipAttributeOperator tooltipAttributeOperator;

    private void Awake()
    {
        heroData = gameObject.GetComponentPlugged<HeroDataRework>();
        tooltipAttributeOperator = gameObject.GetComponentPlugged<TooltipAttributeOperator>();
    }

    // Start is called before the first frame update
    void Start()
    {
        Trigger();
        // This subscription is added in Start and is never removed in this class.
        tooltipAttributeOperator.OnPartyHeroChange += (PartyHero partyHero) => {partyHero.RefreshImage();};
    }

    public void Trigger()
    {
        PartyHero partyHero = tooltipAttributeOperator.CurrentPartyHero;
        if (partyHero) partyHero.RefreshImage();
    }
}
