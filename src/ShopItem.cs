/*
 * Runs one item slot in the shop. SetItem fills image, cost, light, lock icon and rarity-coloured
 * tags from an ItemData and subscribes the Sell shortcut, and SetSold clears the slot. Pointer,
 * drag and select input go through FullPick and Unpick, which share the static currentPicked with
 * every ShopItem and push or pop input states on InputManager. originalNavigation is captured on
 * enable and put back by Update and TurnOnSelectable whenever this slot is not the current pick.
 */
using System.Collections;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler,
    IPointerDownHandler, IPointerUpHandler, IDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler,
    ITooltipHaver, IBeginDragHandler
{
    [SerializeField]
    private ShopItemCellImage cellImage;

    [SerializeField]
    private ShopSellerCost cellCost;

    [SerializeField]
    private ShopSellerLight cellLight;

    [SerializeField]
    private ShopLockedIcon cellLocker;

    [SerializeField] private ParticleBoxTrigger particleTrigger;

    [SerializeField] private Image cellTagBg;

    public Selectable Selectable { get; set; }
    public ItemData ItemDataL;
    /// <summary>
    /// Reset to false by every SetItem.
    /// </summary>
    public bool freeItem;

    /// <summary>
    /// Hooks for other components: OnSetSold fires after a slot is cleared, and OnSetItem fires
    /// after a new item is shown but before the price tag is coloured.
    /// </summary>
    public System.Action OnSetSold;
    public System.Action<ItemData> OnSetItem;

    [SerializeField] private bool canAutoSell = true;

    private ShopItemInputState inputState;

    private ShopItemOptionsInputState inputStateMouse;

    /// <summary>
    /// Overwritten on each OnEnable with the Selectable's navigation at that moment.
    /// </summary>
    public Navigation originalNavigation = new() { mode = Navigation.Mode.None };

    public Image priceTagColor;

    public Image bgColor;
    
    public bool Locked = false;

    /// <summary>
    /// Set at drag start so the following OnPointerUp ends the drag without opening the tooltip.
    /// </summary>
    private bool isDragged;

    public static ShopItem currentPicked;

    public InputStateBase GetMyInputState()
    {
        return inputState;
    }
    
    private void Awake()
    {
        inputState = new ShopItemInputState(gameObject);
        inputStateMouse = new ShopItemOptionsInputState(gameObject);
        Selectable = GetComponent<Selectable>();
    }

    private void OnEnable()
    {
        ShopData.Instance.OnGoldChange += cellCost.HardSetTagBasedOnActualValue;
        originalNavigation = Selectable.navigation;
        // OnDisable drops the sell shortcut; a slot that still holds an item takes it back.
        if (ItemDataL != null)
        {
            InputManager.PlayerControls.ShopActions.Sell.performed -= SellItemShortcut;
            InputManager.PlayerControls.ShopActions.Sell.performed += SellItemShortcut;
        }
    }

    private void OnDisable()
    {
        ShopData.Instance.OnGoldChange -= cellCost.HardSetTagBasedOnActualValue;
        // SetItem keeps at most one subscription of this handler, so removing it here drops it.
        InputManager.PlayerControls.ShopActions.Sell.performed -= SellItemShortcut;
    }

    private void OnDestroy()
    {
        // Removing a handler that isn't subscribed leaves a delegate unchanged, so repeating the
        // OnDisable removals here is harmless.
        ShopData.Instance.OnGoldChange -= cellCost.HardSetTagBasedOnActualValue;
        InputManager.PlayerControls.ShopActions.Sell.performed -= SellItemShortcut;
    }

    /// <summary>
    /// Flags the item as coming from the shop before showing it. Cost, light and locker are
    /// null-conditional, so a slot can omit them; the image must be assigned.
    /// </summary>
    public void SetItem(ItemData itemData)
    {
        itemData.IsFromShop = true;
        ItemDataL = itemData;
        cellImage.SetItem(ItemDataL);
        cellCost?.SetCost(ItemDataL.Cost);
        cellCost?.SetDiff(ShopSellPoint.Instance.ItemGoldOnSell(itemData));
        cellLight?.SetItemColor(ItemDataL);
        cellLocker?.SetUp();
        freeItem = false;
        OnSetItem?.Invoke(itemData);
        UpdatePriceTag(itemData);


        // Any earlier subscription is removed first, so the shortcut is registered only once.
        InputManager.PlayerControls.ShopActions.Sell.performed -= SellItemShortcut;
        InputManager.PlayerControls.ShopActions.Sell.performed += SellItemShortcut;
    }

    /// <summary>
    /// A locked slot keeps its item. The item leaves LockedItems while ItemDataL still refers to
    /// it. The Sell shortcut stays subscribed, but SellItemShortcut does nothing once ItemDataL is
    /// null.
    /// </summary>
    public void SetSold()
    {
        if (Locked) return;

        ShopData.Instance.LockedItems.Remove(ItemDataL);
        ItemDataL = null;
        cellImage.SetSold();
        cellCost?.SetSold();
        cellLight?.SetSold();
        cellLocker?.SetSold();

        OnSetSold?.Invoke();

        if (cellTagBg)
        {
            cellTagBg.color = new Color(0, 0, 0, 0.01f);
        }

        if (priceTagColor)
        {
            priceTagColor.color = new Color(0, 0, 0, 0.01f);
        }

        // Navigation is restored at end of frame, and only when the object is active, because a
        // coroutine needs it active.
        if (gameObject.activeInHierarchy) StartCoroutine(TurnOnSelectable());
    }

    public void UpdatePriceTag(ItemData itemData)
    {
        // Only priceTagColor is tested, so cellTagBg and bgColor must be assigned whenever it is.
        // Tag and background both take the rarity's key colour.
        if (priceTagColor == null) return;
        cellTagBg.color = Color.white;
        priceTagColor.color = ColorManager.Instance.GetKeyColor(itemData.Rarity);
        bgColor.color = ColorManager.Instance.GetKeyColor(itemData.Rarity);
    }

    /// <summary>
    /// Same gate as the hero shortcut: an item must be the WASD trigger, this slot must hold an
    /// item and be selected, and the trigger object is unpicked and the drag ended before the sale.
    /// </summary>
    public void SellItemShortcut(InputAction.CallbackContext context)
    {
        if (Locked) return;
        if (ShopPartyCellOwner.Instance.ObjectToTrigger &&
            ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<ShopItem>() && !(ItemDataL == null) &&
            EventSystem.current.currentSelectedGameObject == gameObject)
        {
            ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<ShopItem>().Unpick();
            DraggerContainer.Instance.End();
            ShopSellPoint.Instance.DirectSellItem(this);
        }
    }

    /// <summary>
    /// Checked in order: Shift plus right click sells when canAutoSell allows, then holding C with
    /// left or right click sends the item to the shopkeeper, and any other press picks. Example: a
    /// right click without Shift or C falls through to a pick.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if(Locked) return;
        if (canAutoSell && eventData.button == PointerEventData.InputButton.Right)
        {
            if (InputManager.PlayerControls.ShopActions.Shift.IsPressed())
            {
                BasePick();
                ShopSellPoint.Instance.DirectSellItem(this);
                return;
            }
        }

        if (eventData.button == PointerEventData.InputButton.Left || eventData.button == PointerEventData.InputButton.Right)
        {
            if (Keyboard.current != null && Keyboard.current.cKey.isPressed)
            {
                BasePick();
                ShopkeeperController.Instance.SendObjectToShopkeeper(gameObject);
                return;
            }
        }

        HotkeyManager.ShowHotkeyObjects(gameObject);
        FullPick();
    }

    /// <summary>
    /// When this slot isn't picked and its navigation was switched to None, the captured navigation
    /// is put back, provided that one isn't None too.
    /// </summary>
    private void Update()
    {
        if (currentPicked != this)
        {
            if (Selectable.navigation.mode == Navigation.Mode.None && originalNavigation.mode != Navigation.Mode.None)
            {
                Selectable.navigation = originalNavigation;
            }
        }

        if (ClassicInput.Active) return;
        if (EventSystem.current.currentSelectedGameObject == gameObject && InputManager.GamePadPressed(InputManager.GamePadComand.SELECT))
        {
            ShowTooltip();
            ShowTooltip();
            return;
        }
        if (EventSystem.current &&  EventSystem.current.currentSelectedGameObject == gameObject && Keyboard.current != null && InputManager.AltPressed())
        {
            ShowTooltip();
            ShowTooltip();
            return;
        }
    }

    /// <summary>
    /// Ends a drag quietly. A plain click on a filled slot opens the side tooltip instead.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (Locked) return;
        Unpick();
        if (InputManager.IsLastDeviceMouse)
        {
            InputManager.RemoveState(inputStateMouse);
        }

        if(isDragged || eventData == null)
        {
            isDragged = false;
            return;
        }
        if (ItemDataL != null)
        {
            SideToolTipManager.Instance?.ShowShopItem(this);

        }
    }

    /// <summary>
    /// Particles play only when the slot holds an item; the tutorial prompt hides either way.
    /// </summary>
    private void BasePick()
    {
        if (Locked) return;
        TutorialMaw maw = FindFirstObjectByType<TutorialMaw>();
        if(maw)
        {
            maw.Hide();
        }
        if (ItemDataL == null)
        {
            return;
        }

        particleTrigger.TriggerApply();
    }

    /// <summary>
    /// Empty slots stop after BasePick, so they never become currentPicked or the drag context.
    /// </summary>
    public void FullPick()
    {
        if (Locked) return;
        BasePick();
        if (ItemDataL == null)
        {
            return;
        }

        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(gameObject);

        DraggerContainer.Instance.SetUpContex(ItemDataL);
        currentPicked = this;
        if (InputManager.IsLastDeviceMouse)
        {
            InputManager.AddState(inputStateMouse);
        }
    }

    public void Fade()
    {
        cellImage.Fade();
    }
    /// <summary>
    /// Lowers the sell point, clears the shared pick state and restores navigation at end of frame
    /// when active.
    /// </summary>
    public void Unpick()
    {
        if (ShopSellPoint.Instance != null && ShopSellPoint.Instance.gameObject.activeSelf)
        {
            ShopSellPoint.Instance.MoveDown();
        }

        HotkeyManager.HideHotkeyObjects();
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);
        particleTrigger.TriggerRemove();
        DraggerContainer.Instance.End();
        currentPicked = null;

        if (gameObject.activeInHierarchy) StartCoroutine(TurnOnSelectable());

        if (ItemDataL)
        {
            cellImage.DeFade();
        }
    }

    private IEnumerator TurnOnSelectable()
    {
        yield return new WaitForEndOfFrame();
        Selectable.navigation = originalNavigation;
    }

    public void OnDrop(PointerEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.UI_HEAVY_BUTTON);
    }

    public void OnDrag(PointerEventData eventData)
    {
        
    }

    /// <summary>
    /// Forces the bag auto-switch, then starts a drag-sell with the quantity ShopSellPoint reports.
    /// This runs with no Locked or empty-slot test.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (BagAutoSwitch.Instance != null)
        {
            BagAutoSwitch.Instance.BagForceAutoSwitch();
        }
        
        isDragged = true;

        ShopSellPoint.Instance.StartDragItem(gameObject, ItemDataL,
            ShopSellPoint.Instance.DirectSellItemQuantity(ItemDataL), false);
    }

    /// <summary>
    /// Empty slots and pointers passing during a drag get no sound and no tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ItemDataL == null || eventData.dragging)
        {
            return;
        }

        AudioMenuOpener.Play(SoundType.UI_NAV);
        if (ClassicTooltips.Enabled)
        {
            TooltipCall();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance?.End();
        }
    }

    private void TooltipCall()
    {
        SideToolTipManager.Instance?.ShowShopItem(this);
    }

    public void OnSelect(BaseEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.UI_NAV);
        InputManager.AddState(inputState);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        InputManager.RemoveState(inputState);
    }

    /// <summary>
    /// Shows the side tooltip only for a filled slot that is the current EventSystem selection.
    /// </summary>
    public void ShowTooltip()
    {
        if (ItemDataL == null)
        {
            return;
        }

        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            TooltipCall();
        }
    }

    public void HideTooltip()
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance?.End();
        }
    }
}
