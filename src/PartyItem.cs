/*
 * Runs one item slot of the shop and party screens. It shows an ItemData through the cell image
 * and border, writes each change back to an ItemOwner at the slot's index, and turns pointer,
 * drag, drop and selection events into picks, swaps, purchases and sales. A pointer down on a
 * filled, unlocked slot picks it and records its owner and index as the swap source. A drop on
 * another slot runs FilterInteraction, which routes to SwapItem, BuyItem or the smith-slot
 * transfer. Owner writes happen only after SetList has run, and the static currentPicked holds the
 * slot picked at the moment.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PartyItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ITooltipHaver
{
    [SerializeField] private ShopItemCellImage cellImage;
    [SerializeField] private ShopItemCellBorder cellBorder;

    [SerializeField] private ParticleBoxTrigger particleTrigger;
    [SerializeField] public ParticleBoxControl particleBox;
    [SerializeField] public PartyHero heroController;
    [SerializeField] public bool onlyBasicItems;

    [SerializeField] public AlertIconEntity alert;
    [SerializeField] private GameObject upgradableItemIcon;

    public bool Locked;
    public bool CantReceive;

    public ItemData ItemDataL;

    public bool IsDragging;
    public bool IsSelected;

    private bool AlertStarted;

    public Selectable Selectable { get; set; }

    public System.Action OnSetSold;
    public System.Action<ItemData> OnSetItem;

    public bool SmithSlot = false;

    private int index;

    /// <summary>
    /// -1 means unset, so GetSwapIndex falls back to the slot's own index; FullPick sets both swap
    /// fields to this slot's owner and index.
    /// </summary>
    private int swapIndex = -1;
    /// <summary>
    /// Reads the item the swap owner stores at the swap index; it yields null when there is neither
    /// a swap owner nor an item owner.
    /// </summary>
    public ItemData GetSwapItemData() {
        return GetSwapOwner()?.GetItemInIndex(GetSwapIndex());
    }

    public ItemOwner GetSwapOwner() {
        if (swapOwner != null) {
            return swapOwner;
        }
        return itemOwner;
    }
    public int GetSwapIndex() {
        if (swapIndex != -1) {
            return swapIndex;
        }
        return index;
    }

    /// <summary>
    /// Set by OnBeginDrag so the following OnPointerUp can tell a drag from a click and skip the
    /// tooltip; OnPointerUp clears it again.
    /// </summary>
    private bool dragInput;

    private ItemOwner itemOwner;

    /// <summary>
    /// inputState is pushed on selection with a non-mouse device, while inputStateMouse is pushed
    /// on a mouse left click and popped on pointer up.
    /// </summary>
    private PartyItemInputState inputState;
    private PartyItemOptionsInputState inputStateMouse;

    private ItemOwner swapOwner;

    public bool sidetooltipItem;

    public InputStateBase GetMyState() {
        return inputState;
    }

    private void Awake()
    {
        // particleTrigger is reassigned from this object's components, replacing any serialized
        // reference (null when the component is absent).
        Selectable = GetComponent<Selectable>();
        particleTrigger = GetComponent<ParticleBoxTrigger>();
        // sidetooltipItem is copied into both states here, so later changes to that field do not
        // reach them.
        inputState = new PartyItemInputState(this.gameObject) {
            SidetooltipOffset = sidetooltipItem
        };
        inputStateMouse = new PartyItemOptionsInputState(this.gameObject) {
            SidetooltipOffset = sidetooltipItem
        };

        AlertStarted = false;
    }

    public void SetList(ItemOwner itemOwner, int index)
    {
        this.itemOwner = itemOwner;
        this.index = index;
    }
    /// <summary>
    /// A missing or destroyed itemData clears the slot through SetSold with the same isLoad flag.
    /// Each call also subscribes CheckUpgradable to SmithChanged, and SetSold removes it.
    /// </summary>
    public void SetItem(ItemData itemData, bool isLoad = false)
    {
        if (!itemData)
        {
            if (alert)
            {
                alert.AlertRemover();
            }
            SetSold(isLoad);
            return;
        }

        Locked = false;
        ItemDataL = itemData;
        cellImage.SetItem(ItemDataL);
        cellBorder?.SetBorder(itemData);

        // The alert flag lives on the ItemData, so one item raises its alert once, however many
        // slots it passes through, and shop items never do.
        if (alert != null && !itemData.IsFromShop && !itemData.AlertStarted)
        {
            itemData.AlertStarted = true;
            alert.AlertStart();
        }

        // With isLoad the slot only mirrors the item: the owner and the hero-update event are left
        // alone.
        if (!isLoad) {
            itemOwner?.SetItemInIndex(ItemDataL, index);
            if (itemOwner is HeroDataRework)
            {
                AchievementManager.OnHeroUpdate?.Invoke(itemOwner as HeroDataRework);
            }
        }
        if (heroController)
        {
            heroController.CheckIfCanReceiveItems();
        }

        // Keeps every placed item under the bag's item holder in the hierarchy.
        if (itemData.transform.parent != BagData.Instance.ItemHolder)
        {
            itemData.transform.SetParent(BagData.Instance.ItemHolder);
        }

        OnSetItem?.Invoke(itemData);
        CheckUpgradable();
        SmithController.SmithChanged += CheckUpgradable;
    }

    /// <summary>
    /// Shows the icon only for a basic item below max level while the smith is open; for example a
    /// basic item at max level hides it.
    /// </summary>
    private void CheckUpgradable()
    {
        if (upgradableItemIcon == null) {
            return;
        }
        if (ItemDataL == null) {
            upgradableItemIcon.gameObject.SetActive(false);
            return;
        }
        if (ItemDataL.IsBasic && !ItemDataL.IsMaxLevel() && SmithController.SmithIsOpen)
        {
            upgradableItemIcon.gameObject.SetActive(true);
        }
        else
        {
            upgradableItemIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears display and owner entry, unless isLoad; unsubscribing before CheckUpgradable leaves
    /// the icon hidden, since ItemDataL is now null.
    /// </summary>
    public void SetSold(bool isLoad = false)
    {
        Locked = false;
        ItemDataL = null;
        if (!isLoad) {
            itemOwner?.SetItemInIndex(null, index);
        }

        cellImage.SetSold();
        cellBorder?.SetSold();
        if (heroController)
        {
            heroController.CheckIfCanReceiveItems();
        }
        OnSetSold?.Invoke();
        SmithController.SmithChanged -= CheckUpgradable;
        CheckUpgradable();
    }

    /// <summary>
    /// Locking empties the slot's display but does not touch the owner; Locked then makes drops and
    /// pointer downs refuse.
    /// </summary>
    public void SetLocked()
    {
        Locked = true;
        ItemDataL = null;
        cellImage.SetLocked();
        cellBorder.SetSold();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Empty or locked slots ignore presses, and a multi-touch press is ignored after the alert
        // is removed.
        if (ItemDataL == null)
            return;

        if (Locked)
        {
            return;
        }

        if (alert != null)
        {
            alert.AlertRemover();
        }

        if (Input.touchCount > 1)
            return;

        {
            // Holding this action runs a quick action: decorations go to xmasTreeController, basic
            // items to ShopkeeperController. The click handling below still runs.
            if (InputManager.PlayerControls.ShopActions.SetShopKeeper_King.IsPressed() && ItemDataL)
            {
                if (ItemDataL.IsDecoration)
                {
                    xmasTreeController.QuickAction(this);
                }
                else if (ItemDataL.IsBasic)
                {
                    ShopkeeperController.QuickAction(this, out _);
                }
            }
        }

		if (eventData.button == PointerEventData.InputButton.Right || InputManager.PlayerControls.UI.RightClick.triggered)
		{
			RightClick();
			return;
		}

		// Unity gives touches non-negative pointer ids and mouse buttons negative ones, so touches
		// count as left clicks here.
		if (eventData.button == PointerEventData.InputButton.Left || eventData.pointerId >= 0)
		{
			LeftClick();
		}
	}

    private void LeftClick()
    {
        if (InputManager.IsLastDeviceMouse) {
            InputManager.AddState(inputStateMouse);
        }
        FullPick();
    }
    private void RightClick()
    {
        // A right click sells only while the Shift action is held; otherwise it does nothing.
        if (InputManager.PlayerControls.ShopActions.Shift.IsPressed())
            ShopSellPoint.Instance.SellItem(this);
    }



    /// <summary>
    /// Marks this slot as picked and opens the drag context. It records its own owner and index so
    /// a drop target reads the item from that owner.
    /// </summary>
    public void FullPick()
    {
        HotkeyManager.ShowHotkeyObjects(gameObject);

        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(gameObject);

        if (particleTrigger != null)
            particleTrigger.TriggerApply();

        IsDragging = true;
        currentPicked = this;
        DraggerContainer.Instance.SetUpContex(ItemDataL);

        swapOwner = itemOwner;
        swapIndex = index;
    }

    public void SelectionFade()
    {
        cellImage.Fade();
    }
    /// <summary>
    /// Waits until the frame ends, then, for side-tooltip items only, clears input states and moves
    /// selection to the side tooltip's close button.
    /// </summary>
    IEnumerator ShowTooltipRoutine() {
        yield return new WaitForEndOfFrame();
        if (sidetooltipItem) {
            InputManager.Instance.ClearStates();
            EventSystem.current.SetSelectedGameObject(SideToolTipManager.Instance.GetCloseBtn().gameObject);
        }
    }
    public void TooltipCall()
    {
        if (!ItemDataL) {
            return;
        }
        SideToolTipManager.Instance?.ShowPartyItem(this);
    }
    public static PartyItem currentPicked = null;

    public void SellItemShortcut(InputAction.CallbackContext context)
    {
        // Unity's null check catches a destroyed slot whose handler is still subscribed.
        if (this == null || gameObject == null)
            return;

        // Acts only when the WASD target is a PartyItem, this slot is filled and this slot is the
        // current selection.
        if (!ShopPartyCellOwner.Instance.ObjectToTrigger || !ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<PartyItem>() || ItemDataL == null)
            return;

        if (EventSystem.current.currentSelectedGameObject != gameObject)
            return;

        ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<PartyItem>().Unpick();
        DraggerContainer.Instance.End();
        ShopSellPoint.Instance.SellItem(this);
    }

    /// <summary>
    /// Unpicking and clearing the sell container run even after a drag; only a plain click, with
    /// non-null event data, shows the tooltip.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
            return;

        Unpick();
        ShopSellPoint.Instance.DragSellContainer = null;

        if (InputManager.IsLastDeviceMouse) {
            InputManager.RemoveState(inputStateMouse);
        }

        if (dragInput || eventData == null)
        {
            dragInput = false;
            return;
        }

        if (ItemDataL != null && !Locked) {
            ShowItemTooltip();
        }

        FindFirstObjectByType<SpeechBaloonTextSetup>()?.TryDisableClickingInItem();
    }

    public void Unpick()
    {
        if (ShopSellPoint.Instance.gameObject.activeSelf)
            ShopSellPoint.Instance.MoveDown();

        HotkeyManager.HideHotkeyObjects();
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);

        if (particleTrigger != null)
            particleTrigger.TriggerRemove();

        IsDragging = false;
        currentPicked = null;
        DraggerContainer.Instance.End();

        if (ItemDataL)
            cellImage.DeFade();
    }
    public void OnDrop(PointerEventData eventData)
    {
        FilterInteraction(eventData.pointerDrag);
    }

    /// <summary>
    /// Items from a smith slot are moved directly. A filled slot first sends its item to the bag,
    /// refusing when the bag is full, then takes the smith item and clears the smith slot.
    /// </summary>
    public virtual bool FilterInteraction(GameObject pointerDrag) {
        if (Locked || CantReceive)
        {
            AudioMenuOpener.Play(Data.SoundType.NOTPROCEED); 
            return false;
        }

        PartyItem item = pointerDrag.GetComponent<PartyItem>();
        if (item && item.SmithSlot) {
            if (ItemDataL != null) {
                if (BagData.Instance.IsBagFull()) {
                    AudioMenuOpener.Play(Data.SoundType.NOTPROCEED); 
                    return false;
                }

                BagData.Instance.SendItemToBag(ItemDataL);
                if (ShopBag.Instance) {
                    ShopBag.Instance.Refresh();
                }
                SetItem(item.ItemDataL);
                item.SetSold();
            } else {
                SetItem(item.ItemDataL);
                item.SetSold();
            }
            
            AudioMenuOpener.Play(Data.SoundType.MENU_SELECT); 
            return false;

        }

        if (item)
        {
            // With onlyBasicItems a non-basic or consumable item is refused without a sound; a
            // basic consumable is refused too.
            if (onlyBasicItems && (!item.ItemDataL.IsBasic || item.ItemDataL.IsConsumable))
            {
                return false;
            }
            return SwapItem(item);
        }
        else
        {
            ShopItem sItem = pointerDrag.GetComponent<ShopItem>();
            if (sItem)
            {
                if (onlyBasicItems && (!sItem.ItemDataL.IsBasic || sItem.ItemDataL.IsConsumable))
                {
                    return false;
                }
                return BuyItem(sItem);
            }
        }

		// Anything dropped that is neither a PartyItem nor a ShopItem is refused.
		AudioMenuOpener.Play(Data.SoundType.NOTPROCEED);
		return false;
	}

    public void OnBeginDrag(PointerEventData eventData)
	{
		if (Input.touchCount > 1)
		{
			return;
		}

		if (ItemDataL == null || Locked)
		{
			// Clearing pointerDrag cancels the drag, so empty or locked slots never start one.
			eventData.pointerDrag = null;
			return;
		}

        if (BagAutoSwitch.Instance != null) {
            BagAutoSwitch.Instance.BagForceAutoSwitch();
        }

        dragInput = true;

		// Starts the sell-point drag, passing the gold this item would sell for.
		ShopSellPoint.Instance.StartDragItem(this.gameObject, ItemDataL, ShopSellPoint.Instance.ItemGoldOnSell(ItemDataL), true);
    }

    /// <summary>
    /// Empty, but Unity only starts a drag on objects that implement IDragHandler, so OnBeginDrag
    /// depends on it.
    /// </summary>
    public void OnDrag(PointerEventData eventData) { }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // Returns only for an empty, unlocked slot; locked slots still play the sound and can show
        // the locked tooltip.
        if (ItemDataL == null && !Locked)
            return;

        AudioMenuOpener.Play(Data.SoundType.SELECT);
        if (ClassicTooltips.Enabled) {
            ShowTooltip();
        }
    }

    protected void ShowItemTooltip() {
        if (ItemDataL == null) {
            return;
        }
        SideToolTipManager.Instance?.ShowPartyItem(this);
    }

    /// <summary>
    /// Where either slot belongs to a hero, a consumable here refuses the swap. A consumable
    /// dropped on a hero slot goes to ReceiveItem instead. For example, slot A (owner X, index 2,
    /// sword) dropped on B (shield): B takes the sword from X[2] and X[2] gets the shield.
    /// </summary>
    public bool SwapItem(PartyItem partyItem)
	{
        if (heroController || partyItem.heroController) {
            if (ItemDataL && ItemDataL.IsConsumable)
            {
                AudioMenuOpener.Play(Data.SoundType.NOTPROCEED); 
                return false;
            }
        }

        if (partyItem.ItemDataL && partyItem.ItemDataL.IsConsumable && heroController)
        {
            heroController.ReceiveItem(partyItem);
            return true;
        }

        // A source that cannot receive can take part only when this slot is empty, since it would
        // otherwise get this slot's item back.
        if (partyItem.CantReceive && ItemDataL)
        {
            AudioMenuOpener.Play(Data.SoundType.NOTPROCEED);
            return false;
        }

        var swapOwner = partyItem.GetSwapOwner();
        var swapIndex = partyItem.GetSwapIndex();

        ItemData tempItem = ItemDataL;

        if (swapOwner != null) {
            ItemData itemData = swapOwner.GetItemInIndex(swapIndex);
            SetItem(itemData);
            // The old item is written straight into the owner, so the source slot's own SetItem
            // does not run here.
            swapOwner.SetItemInIndex(tempItem, swapIndex);
        } else {
            SetItem(partyItem.ItemDataL);
            partyItem.SetSold();
        }

        AudioMenuOpener.Play(Data.SoundType.SWAP_ALTERNATIVE);

		return true;
	}

	public bool BuyItem(ShopItem shopItem)
	{
		// A filled slot needs a free bag slot for its current item; locked or non-receiving slots
		// refuse outright.
		if ((ItemDataL && BagData.Instance.FindEmptySlotInBag() == -1) || Locked || CantReceive)
		{
			AudioMenuOpener.Play(Data.SoundType.NOTPROCEED); 
			return false;
		}

		if (!shopItem.ItemDataL)
            return false;

		int shopItemCost = shopItem.ItemDataL.Cost;

		// For example, a cost of 5 with 3 gold is refused unless the item is free; gold is taken
		// before the item moves.
		if (shopItemCost > ShopData.Instance.Gold && !shopItem.freeItem)
		{
			AudioMenuOpener.Play(Data.SoundType.NOTPROCEED); 
			return false;
		}

        if (!shopItem.freeItem)
		    ShopData.Instance.ChangeGold(-shopItemCost, true);

		// The slot's current item goes to the bag before the bought item replaces it.
		BagData.Instance.SendItemToBag(ItemDataL);
		if (ShopBag.Instance)
		{
			ShopBag.Instance.Refresh();
		}
		SetItem(shopItem.ItemDataL);
		shopItem.SetSold();
		return true;
	}

    public void OnSelect(BaseEventData eventData)
    {
        IsSelected = true;
        AudioMenuOpener.Play(Data.SoundType.SELECT); 
        // Controller and keyboard input get this slot's input state; mouse input uses
        // inputStateMouse from LeftClick instead.
        if (!InputManager.IsLastDeviceMouse) {
            InputManager.AddState(inputState);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        IsSelected = false;
        // Removed whatever the device now, as the device may have changed since the select.
        InputManager.RemoveState(inputState);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        IsSelected = false;
        if (ClassicTooltips.Enabled) {
            TooltipManager.Instance?.End();
        }
    }
    /// <summary>
    /// A filled, unlocked slot shows the side tooltip. A locked slot shows an empty classic tooltip
    /// at its position when classic tooltips are on.
    /// </summary>
    public void ShowTooltip()
    {
        if (ItemDataL != null && !Locked) {
            ShowItemTooltip();
            return;
        }
        if (Locked && ClassicTooltips.Enabled) {
            TooltipManager.SetControllerPosition(transform.position);
            TooltipManager.Instance?.ShowClassicItem(null, null, true);
        }
    }
    public void HideTooltip()
    {
        if (ClassicTooltips.Enabled) {
            TooltipManager.Instance?.End();
        }
    }
}
