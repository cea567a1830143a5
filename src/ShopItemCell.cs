/*
 * Shop cell holding an item: it accepts drops only from other item cells, which trade through the
 * dragged cell's owner, and shows the item's text as a tooltip on hover.
 */
using UnityEngine.EventSystems;

public class ShopItemCell : ShopBaseCell {

    #region Overrides
    public override void OnDrop(PointerEventData eventData) {
        if (!CanReceive) return;

        var shopCell = eventData.pointerDrag.GetComponent<ShopItemCell>();
        if (shopCell) {
            shopCell.CellOwner.MakeTrade(shopCell, this);
            return;
        }

        AudioMenuOpener.Play(Data.SoundType.Error);
    }

    public override void OnPointerEnter(PointerEventData eventData) {
        if (ShopData == null) return;
        AudioMenuOpener.Play(Data.SoundType.HexEnter);

        var str = ((ItemData)ShopData).DataText.text;
        TooltipManager.Instance.SetUp("", "", str, "", 0);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Stops the cell from both taking and giving items.
    /// </summary>
    public void LockUp() {
        CanReceive = false;
        CanTransfer = false;
    }
    #endregion
}
