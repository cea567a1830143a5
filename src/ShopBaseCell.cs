/*
 * Base shop slot that carries an untyped ShopData payload and turns pointer events into drags and
 * trades. Pointer down opens a DraggerContainer context, and pointer up or drag end closes it; a
 * drop asks the dragged cell's owner to MakeTrade with this cell as target. CanTransfer gates
 * starting a drag, CanReceive gates accepting one.
 */
using Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopBaseCell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool IsDragging;
    public ShopBaseCellOwner CellOwner;

    public System.Action<ShopBaseCell> OnCellChanged;
    public System.Action OnEventBeginDrag;
    public System.Action OnEventEndDrag;

    public object ShopData;

    public int CellIndex;
    public bool CanTransfer;
    public bool CanReceive;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!CanTransfer || ShopData == null)
        {
            // Clearing pointerDrag cancels the drag, so no drag end or drop events follow for it.
            eventData.pointerDrag = null;
            IsDragging = false;
            return;
        }

        IsDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public virtual void OnDrop(PointerEventData eventData)
    {
        if (!CanReceive)
        {
            AudioMenuOpener.Play(SoundType.CLICK_LOCK);
            return;
        }

        // Expects a drag source; sources without a ShopBaseCell are refused.
        var cell = eventData.pointerDrag.GetComponent<ShopBaseCell>();
        if (cell)
        {
            cell.CellOwner.MakeTrade(cell, this);
        }
        else
        {
            AudioMenuOpener.Play(SoundType.CLICK_LOCK);
            return;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IsDragging = false;

        DraggerContainer.Instance.End();
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // Only occupied cells play the hover sound, and not while something is being dragged.
        if (ShopData == null || eventData.dragging)
        {
            return;
        }

        AudioMenuOpener.Play(SoundType.CLICK_SELECT);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void SetData(object newData)
    {
        ShopData = newData;
        // ClearCell empties the payload without this notification.
        OnCellChanged?.Invoke(this);
    }

    public void ClearCell()
    {
        ShopData = null;
    }

    public void SetUp(ShopBaseCellOwner owner)
    {
        CellOwner = owner;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (ShopData == null || !CanTransfer)
        {
            return;
        }

        DraggerContainer.Instance.SetUpContex(ShopData);
        TooltipManager.Instance.End();

        OnEventBeginDrag?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
        DraggerContainer.Instance.End();

        // The tooltip and drag context close even for empty cells; only occupied ones announce the
        // end.
        if (ShopData != null)
        {
            OnEventEndDrag?.Invoke();
        }
    }
}
