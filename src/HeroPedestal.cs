/*
 * Shows a hero's sprite in an Image and stores its data; moving the pointer off the pedestal
 * closes the tooltip, and hovering onto it does nothing.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroPedestal : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image heroImage;
    private HeroDataRework data;

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void DisplayHero(HeroDataRework heroData)
    {
        heroImage.sprite = heroData.Sprite;
        data = heroData;
    }
}
