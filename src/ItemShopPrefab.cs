/*
 * A shop slot showing one item's cost, icon and name. Pressing it fades the icon and starts the
 * shop's dragger with the item sprite, and releasing or ending a drag restores the icon. Hovering
 * plays a sound. A null data field marks an empty or sold slot, and then these handlers do nothing
 * beyond closing the tooltip.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemShopPrefab : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] TMP_Text costText;
    [SerializeField] Image icon;
    [SerializeField] GameObject lockerObject;
    [SerializeField] TMP_Text nameText;
    public ItemData data;
    Color startingColor;
    ShopWindow shop;

    public void OnBeginDrag(PointerEventData eventData) {
        if(!data) {
            // Clearing pointerDrag cancels the drag, so an empty slot cannot be dragged.
            eventData.pointerDrag = null;
        }
    }

    /// <summary>
    /// Empty, but the event system only starts drags on objects implementing IDragHandler, so
    /// OnBeginDrag and OnEndDrag depend on it.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
    }

    public void OnDrop(PointerEventData eventData) {
    }

    public void OnEndDrag(PointerEventData eventData) {
        if(data) {
            DeFade();
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        if(!data) {
            return;
        }
        TooltipManager.Instance.SetUpTooltipItem(data, data.name, "", data.DataText.text, "", null);
        shop.Dragger.SetUp(data.Sprite, Color.white);
        TooltipManager.Instance.End();
        Fade();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if(data && !eventData.dragging) {
            AudioMenuOpener.Play(Data.SoundType.Open);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        TooltipManager.Instance.End();
    }

    public void OnPointerUp(PointerEventData eventData) {

        TooltipManager.Instance.End();
        shop.Dragger.End();
        if(data) {
            DeFade();
        }
    }


    private void Awake() {
        // Captured before any Fade runs, so DeFade can restore the original tint.
        startingColor = icon.color;
    }

    public void SetSold() {
        icon.color = new Color(0, 0, 0, 0);
        costText.text = "Sold!";
        nameText.text = "";
        // Nulling data turns the pointer handlers into no-ops for this slot.
        data = null;
        LockSwitch(false);
    }


    public void Initialize(ItemData item, ShopWindow shop) {
        this.shop = shop;
        this.data = item;
        // The cost is followed by the first sprite of the text's sprite asset, so a cost of 5
        // gives "5<sprite=0>".
        costText.text = $"{data.Cost}<sprite=0>";
        icon.sprite = data.Sprite;
        nameText.text = data.Name;
    }

    public void LockSwitch(bool state) {
        lockerObject.SetActive(state);
    }

    void Fade() {
        var col = startingColor;
        col.a = 0.5f;
        icon.color = col;
    }

    void DeFade() {
        icon.color = startingColor;
    }

}
