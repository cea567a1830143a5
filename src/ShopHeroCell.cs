/*
 * Hero slot cell in the shop that decides what a drop onto it means and offers a shortcut sell.
 * Tokens and items dropped on it are passed out through events for a listener to handle, while a
 * dropped hero cell asks its own owner to trade with this cell.
 */
using System;
using UnityEngine.EventSystems;

public class ShopHeroCell : ShopBaseCell {

    #region Private Vars
    #endregion

    #region Public Vars
    public Action<ShopItemCell> OnReceiveItem;
    public Action<SynergyData, int> OnReceiveToken;

    public Action<ShopHeroCell> OnForcedSell;
    #endregion

    #region Overrides
    /// <summary>
    /// Checks run in a fixed order: token and item drops are forwarded before CanReceive is tested,
    /// so they still reach listeners on a cell that refuses heroes, and anything else ends in the
    /// error sound.
    /// </summary>
    public override void OnDrop(PointerEventData eventData) {
        ShopTokenDisplay tokenController = eventData.pointerDrag.GetComponent<ShopTokenDisplay>();
        if (tokenController) {
            OnReceiveToken?.Invoke(tokenController.Data, tokenController.GetCount());
            return;
        }

        ShopItemCell itemController = eventData.pointerDrag.GetComponent<ShopItemCell>();
        if (itemController) {
            OnReceiveItem?.Invoke(itemController);
            return;
        }

        if (!CanReceive) {
            AudioMenuOpener.Play(Data.SoundType.Error);
            return;
        }

        ShopHeroCell heroController = eventData.pointerDrag.GetComponent<ShopHeroCell>();
        if (heroController) {
            heroController.CellOwner.MakeTrade(heroController, this);
            return;
        }

        AudioMenuOpener.Play(Data.SoundType.Error);
    }

    public override void OnPointerEnter(PointerEventData eventData) {
        if (ShopData == null || eventData.dragging) return;
        AudioMenuOpener.Play(Data.SoundType.HexEnter);

        if (ClassicTooltips.Enabled)
            TooltipManager.Instance?.SetHeroRework((HeroDataRework)ShopData, null, false);
    }

    public override void OnPointerDown(PointerEventData eventData) {
        // Right mouse button with Shift held sells at once through OnForcedSell and skips the base
        // pointer handling.
        if (UnityEngine.Input.GetMouseButtonDown(1) && InputManager.PlayerControls.ShopActions.Shift.IsPressed()) {
            OnForcedSell?.Invoke(this);
            return;
        }

        base.OnPointerDown(eventData);
    }
    #endregion
}
