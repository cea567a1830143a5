/*
 * Shop slot that shows one hero's cost, icon and name, and turns pointer events into shop dragging
 * and tooltips. Initialize sets both the hero and the ShopWindow, so it must run before any
 * pointer event reaches the slot. A null MyHero marks an empty or sold slot, and most handlers
 * then return early. The icon fades to half transparency while the hero is held and goes back to
 * the colour captured in Awake when it is released.
 */
using Heroes;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroDisplay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IHeroHolder
{
    [SerializeField] private TMP_Text costText;
    [SerializeField] private Image icon;
    [SerializeField] private GameObject lockerObject;
    [SerializeField] private TMP_Text nameText;


    public Hero MyHero;
    private ShopWindow shop;
    private Color startingColor;

    public Hero GetHero()
    {
        return MyHero;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!MyHero)
        {
            // Clearing pointerDrag cancels the drag for an empty slot, so no further drag events
            // follow.
            eventData.pointerDrag = null;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnDrop(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!MyHero)
        {
            return;
        }

        DeFade();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!MyHero)
        {
            return;
        }
        
        // Hands the hero to the shop's dragger and closes any open tooltip before the icon fades.
        shop.Dragger.SetUp(MyHero);
        TooltipManager.Instance.End();
        Fade();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!MyHero)
        {
            return;
        }

        // No tooltip or hover sound while another item is being dragged over the slot.
        if (!eventData.dragging)
        {
            ShopTooltip.Instance.SetUp(MyHero);
            AudioMenuOpener.Play(Data.SoundType.HoverOption);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The tooltip and dragger are ended even for an empty slot, so a release never leaves them
        // open.
        TooltipManager.Instance.End();
        shop.Dragger.End();
        if (!MyHero)
        {
            return;
        }

        DeFade();
    }

    private void Awake()
    {
        startingColor = icon.color;
    }

    public void SetSold()
    {
        // Fully transparent hides the icon; the next Initialize restores the colour.
        icon.color = new Color(0, 0, 0, 0);
        costText.text = "Sold!";
        nameText.text = "";
        MyHero = null;
        LockSwitch(false);
    }

    public void Initialize(Hero hero, ShopWindow shop)
    {
        this.shop = shop;
        // "<sprite=0>" is a TextMeshPro inline sprite tag shown after the cost number.
        costText.text = $"{hero.Cost}<sprite=0>";
        icon.sprite = hero.Sprite;
        icon.color = startingColor;
        nameText.text = hero.Name;
        this.MyHero = hero;
    }

    public void LockSwitch(bool state)
    {
        lockerObject.SetActive(state);
    }

    private void Fade()
    {
        // Keeps the original colour and sets only alpha to 0.5.
        Color color=startingColor;
        color.a = 0.5f;
        icon.color = color;
    }

    private void DeFade()
    {
        icon.color = startingColor;
    }
}
