/*
 * Looks up hero data and a tooltip attribute operator at awake. At start, it logs an error and
 * makes every party-hero change refresh that hero's image.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventShopSpriteChanger : MonoBehaviour
{
    [SerializeField] Sprite newSprite;

    private HeroDataRework heroData;
    private TooltipAttributeOperator tooltipAttributeOperator;

    private void Awake()
    {
        heroData = gameObject.GetComponentPlugged<HeroDataRework>();
        tooltipAttributeOperator = gameObject.GetComponentPlugged<TooltipAttributeOperator>();
    }

    private void Start()
    {
        Debug.LogError("TODO");
        tooltipAttributeOperator.OnPartyHeroChange += partyHero=> partyHero.RefreshImage();
    }
}
