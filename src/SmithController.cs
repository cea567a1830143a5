/*
 * Runs the smith shopkeeper: tokens dropped or auto-fed raise a shared progress counter, and once
 * it reaches numberOfItemsToTrigger a basic item in the entry slot can be refined into the exit
 * slot. Progress and both slot items are stored on BagData.Instance rather than on this component,
 * and the slot callbacks wired in Start keep BagData in step with the slots. Drops, hotkeys and
 * the auto button all go through ReceiveShopObject, SelfFeed, AutoConsumeToken and UpgradeItem.
 * These methods check the progress count and slot occupancy, then update the slider, ready button,
 * cursor state and sound.
 */
using System;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;
using Data;
using Quaternion = UnityEngine.Quaternion;
using SynergyTuple = System.ValueTuple<SynergyData, int>;

/// <summary>
/// Acts as a drop target, a selectable with its own input state, a hotkey receiver and a tooltip
/// source for the smith.
/// </summary>
public class SmithController : ShopkeeperBase, ISelectHandler, IDeselectHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IHotkeyObject, ITooltipHaver
{
    [SerializeField] private ShopItemCellImage itemImage;
    [SerializeField] private SmithEntryItem entryItemSlot;
    [SerializeField] private PartyItem itemSlot;
    [SerializeField] private GameObject smithFx;
    [SerializeField] private AudioClip smithSfxToken;
    [SerializeField] private AudioClip smithSfxDelivery;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private GameObject progressSliderObject;
    /// <summary>
    /// Number of tokens needed before one forge; progress is compared with it using both == and
    /// &gt;=, and the slider shows progress divided by it.
    /// </summary>
    [SerializeField] private int numberOfItemsToTrigger = 3;
    [SerializeField] private GameObject readyButton;
    /// <summary>
    /// Set in Awake, so it points to whichever SmithController woke most recently.
    /// </summary>
    public static SmithController Instance;
    /// <summary>
    /// Mirrors whether this component is enabled, and SmithChanged is raised right after each
    /// change so listeners can react.
    /// </summary>
    public static bool SmithIsOpen;

    private InputStateBase inputState;
    public static Action SmithChanged;
    public UnityEngine.UI.Selectable Selectable { get; set; }

    /// <summary>
    /// True when the entry slot is empty and the exit slot holds an item that can still level up,
    /// which is the case SelfFeed handles.
    /// </summary>
    public bool CanSelfFeed => entryItemSlot.ItemDataL == null && itemSlot.ItemDataL != null && !itemSlot.ItemDataL.IsMaxLevel();
    /// <summary>
    /// Requires full progress plus a basic, not-max-level item in the entry slot; Unity's
    /// object-to-bool conversion treats a destroyed item as absent.
    /// </summary>
    public bool CanForge => BagData.Instance.SmithProgress >= numberOfItemsToTrigger && entryItemSlot.ItemDataL && entryItemSlot.ItemDataL.IsBasic && !entryItemSlot.ItemDataL.IsMaxLevel();

    public bool CanAddToken => BagData.Instance.SmithProgress < numberOfItemsToTrigger;

    private void Awake() 
    {
        Instance = this;
        // Built once per object and cast back to SmithInputState wherever the cursor has to be
        // refreshed after progress changes.
        inputState = new SmithInputState(gameObject);
        Selectable = GetComponent<UnityEngine.UI.Selectable>();
    }

    private void Start()
    {
        // Replaces any listeners set up in the scene, so the auto button only runs
        // AutoConsumeToken.
        if (autoBtn)
        {
            autoBtn.onClick.RemoveAllListeners();
            autoBtn.onClick.AddListener(AutoConsumeToken);
        }
        itemImage.EmptyVisualSlot();
        // The save handler is attached before the stored exit item is restored, so SetItem goes
        // through SetBagExit and writes that item back to BagData. The sold handler is attached
        // afterwards.
        itemSlot.OnSetItem += SetBagExit;
        itemSlot.SetItem(BagData.Instance.SmithItemExit);
        itemSlot.OnSetSold += ClearBagExit;
        itemSlot.SmithSlot = true;
        entryItemSlot.SmithSlot = true;
        entryItemSlot.OnSetItem += SetBagEntry;
        entryItemSlot.SetItem(BagData.Instance.SmithItemEntry);
        entryItemSlot.OnSetSold += ClearBagEntry;
        ((SmithInputState)inputState).SmithCursorUpdate();
        // Restores the bar after a load; for example, progress 2 with the default trigger of 3
        // gives a slider value of 2/3 ≈ 0.67.
        if (BagData.Instance.SmithProgress > 0)
        {
            progressSliderObject.SetActive(true);
            progressSlider.value = (float)BagData.Instance.SmithProgress / numberOfItemsToTrigger;
        }
    }
    
    private void SetBagEntry(ItemData itemData)
    {
        BagData.Instance.SmithItemEntry = itemData;
    }
    
    private void ClearBagEntry()
    {
        BagData.Instance.SmithItemEntry = null;
    }
    
    private void SetBagExit(ItemData itemData)
    {
        BagData.Instance.SmithItemExit = itemData;
    }
    
    private void ClearBagExit()
    {
        BagData.Instance.SmithItemExit = null;
    }

    /// <summary>
    /// A drop with no dragged object passes null, which ReceiveShopObject treats as a self-feed or
    /// forge request.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        ReceiveShopObject(eventData.pointerDrag);
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        if (autoBtn)
        {
            // The auto button is usable only while at least one token exists anywhere that
            // HeroFastLevelUp can take.
            autoBtn.interactable = HeroFastLevelUp.GetLowestPriorityTokenGlobal().HasValue;
        }
        SmithIsOpen = true;
        SmithChanged?.Invoke();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        SmithIsOpen = false;
        SmithChanged?.Invoke();
    }

    /// <summary>
    /// Callers must check that progress is below the trigger first, because this method increments
    /// without a bound. It also removes exactly one token of the dropped synergy from ShopData.
    /// </summary>
    private void InsertToken(ShopTokenDisplay incomingToken)
    {
        progressSliderObject.SetActive(true);
        BagData.Instance.SmithProgress++;
        progressSlider.value = (float)BagData.Instance.SmithProgress / numberOfItemsToTrigger;
        ((SmithInputState)inputState).SmithCursorUpdate();
        ShopData.Instance.RemoveTokens(new SynergyTuple(incomingToken.Data, 1));
        ShopTokenPanel.Instance.RefreshTokens();

        Audio.SoundManager.Play(smithSfxToken, AudioVolumes.ShopVolume);
    }

    /// <summary>
    /// Throws away the bool result so the upgrade can be hooked to callbacks that need a void
    /// method.
    /// </summary>
    public void UpgradeItemDirect()
    {
        UpgradeItem();
    }

    /// <summary>
    /// Does not check progress itself; its callers gate on it. It returns false without changing
    /// anything when the entry item has no RefineController, or when an exit item is present and
    /// the bag cannot take it back. Only after those checks does it reset progress, the slider and
    /// the ready button.
    /// </summary>
    public bool UpgradeItem()
    {
        RefineController refiner;
        if (!entryItemSlot.ItemDataL || !entryItemSlot.ItemDataL.TryGetComponent<RefineController>(out refiner))
        {
            return false;
        }
        if (itemSlot.ItemDataL)
        {
            if(!BagData.Instance.SendItemToBag(itemSlot.ItemDataL))
            {
                return false;
            }
            ShopBag bag = FindFirstObjectByType<ShopBag>();
            if (bag)
            {
                bag.Refresh();
            }
        }
        progressSlider.value = 0;
        BagData.Instance.SmithProgress = 0;
        ((SmithInputState)inputState).SmithCursorUpdate();
        progressSliderObject.SetActive(false);
        readyButton.SetActive(false);

        // The effect is parented to the exit slot and destroyed after 2 seconds.
        Destroy(Instantiate(smithFx, itemSlot.transform), 2f);
        Audio.SoundManager.Play(smithSfxDelivery, AudioVolumes.ShopVolume);
        
        ItemData startItem = entryItemSlot.ItemDataL;
        // A null result means the entry item is moved to the exit slot unchanged. Otherwise the
        // old item's GameObject is destroyed and a new instance of the result is used.
        ItemData newItemData = refiner.RefineItem(false, false);

        if (newItemData != null)
        {
            Destroy(startItem.gameObject);
            startItem = Instantiate(newItemData);
        }

        itemSlot.SetItem(startItem);
        // Empties the entry slot after its item has moved on, then saves everything so the
        // finished forge persists.
        entryItemSlot.SetSold(false);
        WickedSaveManager.Instance.SaveAll();
        return true;
    }

    private void Update()
    {
        // Uses an exact match with the trigger, so the ready button follows entry-slot occupancy
        // only while progress equals it.
        if (BagData.Instance.SmithProgress == numberOfItemsToTrigger)
        {
            readyButton.SetActive(entryItemSlot.ItemDataL);
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.UI_HoverObject);
        // During a drag, the tooltip depends on what is dragged: tokens show progress as text such
        // as "2/3", heroes get a red-X refusal, and non-basic items get the OnlyBasicItem warning.
        if (eventData.pointerDrag)
        {
            if (eventData.pointerDrag.GetComponent<ShopTokenDisplay>())
            {
                if (BagData.Instance.SmithProgress < numberOfItemsToTrigger)
                {
                    TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("SmithProgress", "", null, true),
                        BagData.Instance.SmithProgress.ToString() + "/" + numberOfItemsToTrigger.ToString(),
                        LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
                }
                else
                {
                    TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("SmithMaxProgress", "", null, true),
                        BagData.Instance.SmithProgress.ToString() + "/" + numberOfItemsToTrigger.ToString(),
                        LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
                }
            }

            ShopHero sHero = eventData.pointerDrag.GetComponent<ShopHero>();
            PartyHero pHero = eventData.pointerDrag.GetComponent<PartyHero>();
            if (sHero || pHero)
            {
                TooltipManager.Instance?.SetUp(RedX(LeanLocalization.GetTranslationText("The Smith", "", null, true)), LeanLocalization.GetTranslationText("Smith_Hero_Drag", "", null, true), "",
                    LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
            }

            ShopItem incomeShopItem = eventData.pointerDrag.GetComponent<ShopItem>();
            if (incomeShopItem)
            {
                if (!incomeShopItem.ItemDataL.IsBasic)
                {
                    TooltipManager.Instance?.SetUp(RedX(LeanLocalization.GetTranslationText("The Smith", "", null, true)),
                        LeanLocalization.GetTranslationText("OnlyBasicItem", "", null, true), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
                }
            }

            PartyItem incomePartyItem = eventData.pointerDrag.GetComponent<PartyItem>();
            if (incomePartyItem)
            {
                if (!incomePartyItem.ItemDataL.IsBasic)
                {
                    TooltipManager.Instance?.SetUp(RedX(LeanLocalization.GetTranslationText("The Smith", "", null, true)),
                        LeanLocalization.GetTranslationText("OnlyBasicItem", "", null, true), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
                }
            }
        }
        else
        {
            // Without a drag, the tooltip picks a base, in-progress or full message from the
            // progress count; ShowTooltip uses the same three cases.
            if (BagData.Instance.SmithProgress == 0)
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("Smith_Base_Drag", "", null, true), "",
                    LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
            else if (BagData.Instance.SmithProgress < numberOfItemsToTrigger)
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("SmithProgress", "", null, true),
                    BagData.Instance.SmithProgress.ToString() + "/" + numberOfItemsToTrigger.ToString(),
                    LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
            else
            {
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("SmithMaxProgress", "", null, true),
                    BagData.Instance.SmithProgress.ToString() + "/" + numberOfItemsToTrigger.ToString(),
                    LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
            }
        }
    }

    /// <summary>
    /// Wraps the title in a red "X " prefix and a red " X" suffix to mark a rejected drop.
    /// </summary>
    string RedX(string original)
    {
        return (string)new ColoredText("X ", Color.red) + original + (string)new ColoredText(" X", Color.red);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public override bool ReceiveShopObject(GameObject receivingObject)
    {

        // A null object means no drag. If the entry slot is empty and the exit slot is filled, the
        // exit item is fed back in. Otherwise, if progress exactly equals the trigger, a forge is
        // attempted.
        if (receivingObject == null)
        {
            if (entryItemSlot.ItemDataL == null && itemSlot.ItemDataL != null)
            {
                if (entryItemSlot.FilterInteraction(itemSlot.gameObject))
                {
                    itemSlot.SetSold(false);
                    return true;
                }

            }
            else if (BagData.Instance.SmithProgress == numberOfItemsToTrigger)
            {
                return UpgradeItem();
            }
        }
        else if (receivingObject.TryGetComponent(out ShopTokenDisplay token) && BagData.Instance.SmithProgress < numberOfItemsToTrigger)
        {
            InsertToken(token);
            // Ends the token's drag state after it has been consumed.
            token.OnPointerUp(null);
            return true;
        }
        else if (receivingObject.TryGetComponent(out PartyItem partyItem) || receivingObject.TryGetComponent(out ShopItem shopItem))
        {
            // Any party or shop item is passed to the entry slot, which decides whether it accepts
            // the item.
            return entryItemSlot.FilterInteraction(receivingObject);
        }
        return false;
    }

    public bool SelfFeed()
    {
        // Moves the forged item from the exit slot back into the entry slot. The exit slot is
        // cleared only when the entry slot accepts it.
        if (entryItemSlot.ItemDataL == null && itemSlot.ItemDataL != null)
        {
            if (entryItemSlot.FilterInteraction(itemSlot.gameObject))
            {
                itemSlot.SetSold(false);
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Lets tokens through only while there is room for progress. Items must exist, be basic, and
    /// find the entry slot empty.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject)
    {
        if (selectedObject.TryGetComponent(out ShopTokenDisplay token) && BagData.Instance.SmithProgress < numberOfItemsToTrigger)
        {
            return true;
        }
        else if (selectedObject.TryGetComponent(out PartyItem partyItem))
        {
            return (partyItem.ItemDataL && partyItem.ItemDataL.IsBasic && entryItemSlot.ItemDataL == null);
        }
        else if (selectedObject.TryGetComponent(out ShopItem shopItem))
        {
            return (shopItem.ItemDataL && shopItem.ItemDataL.IsBasic && entryItemSlot.ItemDataL == null);
        }
        return false;
    }

    public void ShowTooltip()
    {
        TooltipManager.SetControllerPosition(transform.position);
        if (BagData.Instance.SmithProgress == 0)
            TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("Smith_Base_Drag", "", null, true), "",
                LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
        else if (BagData.Instance.SmithProgress < numberOfItemsToTrigger)
            TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("SmithProgress", "", null, true),
                BagData.Instance.SmithProgress.ToString() + "/" + numberOfItemsToTrigger.ToString(),
                LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
        else
        {
            TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Smith", "", null, true), LeanLocalization.GetTranslationText("SmithMaxProgress", "", null, true),
                BagData.Instance.SmithProgress.ToString() + "/" + numberOfItemsToTrigger.ToString(),
                LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo", "", null, true));
        }
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }

    public void OnSelect(BaseEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.UI_HoverObject);
        // While selected, the smith's input state is pushed onto InputManager, and it is removed
        // again on deselect.
        InputManager.AddState(inputState);

    }

    public void OnDeselect(BaseEventData eventData)
    {

        InputManager.RemoveState(inputState);
    }

    /// <summary>
    /// Tries one action per press, in this order: self-feed, warn when nothing can be upgraded,
    /// load a bag item into an empty smith, swap the exit item for a bag item, forge when full, or
    /// else spend one token.
    /// </summary>
    public override void AutoConsumeToken()
    {
        if(SelfFeed())
        {
            return;
        }
        // Plays the warning and blocked sound when the bag has no upgradable item and the entry
        // slot is empty.
        if (!ShopBag.Instance.HasUpgradableItem() && entryItemSlot.ItemDataL == null)
        {
            WarningManager.SetMessage("ShopKeeperWarningSmith");
            AudioMenuOpener.Play(SoundType.UI_ClickBlocked);
            return;
        }

        if (entryItemSlot.ItemDataL == null && itemSlot.ItemDataL == null)
        {
            // HasUpgradableItem returns a GameObject, used here both as a bool test and as the
            // item to feed.
            if (ShopBag.Instance.HasUpgradableItem())
            {
                GameObject _bagItem = ShopBag.Instance.HasUpgradableItem();
                entryItemSlot.FilterInteraction(_bagItem);
            }
            return;
        }
        // Reached when SelfFeed failed but the exit slot is filled. The exit item goes into an
        // empty bag slot so a bag item can take its place in the entry slot.
        if (entryItemSlot.ItemDataL == null && itemSlot.ItemDataL != null && ShopBag.Instance.HasUpgradableItem() && ShopBag.Instance.GetEmptySlot() != null)
        {
            ShopBag.Instance.GetEmptySlot().SetItem(itemSlot.ItemDataL);

            itemSlot.SetSold();

            GameObject _bagItem = ShopBag.Instance.HasUpgradableItem();
            entryItemSlot.FilterInteraction(_bagItem);            
            return;
        }        
        // When progress is full, this clicks the ready button, but only if the entry slot is
        // filled and the exit slot is empty; otherwise the press does nothing.
        if (BagData.Instance.SmithProgress >= numberOfItemsToTrigger)
        {
            if(entryItemSlot.ItemDataL != null && itemSlot.ItemDataL == null)
            {
                readyButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            }
            return;
        }
        
        // Unlike InsertToken, the token is taken and removed through HeroFastLevelUp, not
        // ShopData.RemoveTokens.
        SynergyTuple? lowestToken = HeroFastLevelUp.GetAndRemoveLowestPriorityTokenGlobal();
        if (lowestToken == null)
        {
            return;
        }

        BagData.Instance.SmithProgress++;
        progressSliderObject.SetActive(true);
        progressSlider.value = (float)BagData.Instance.SmithProgress / numberOfItemsToTrigger;
        ShopTokenPanel.Instance.RefreshTokens();
        Audio.SoundManager.Play(smithSfxToken, AudioVolumes.ShopVolume);
        ((SmithInputState)inputState).SmithCursorUpdate();
        if (BagData.Instance.SmithProgress >= numberOfItemsToTrigger)
        {
            readyButton.SetActive(entryItemSlot.ItemDataL != null);
        }
        // Disables the button once no tokens are left. It turns it back on when a forge is ready,
        // so the next press can trigger it.
        if (autoBtn)
        {
            SynergyTuple? value = HeroFastLevelUp.GetLowestPriorityTokenGlobal();
            if (value == null)
            {
                autoBtn.interactable = false;
            }
            if (BagData.Instance.SmithProgress >= numberOfItemsToTrigger && (entryItemSlot.ItemDataL != null && itemSlot.ItemDataL == null))
            {
                autoBtn.interactable = true;
            }
        }
    }    

    public InputAction GetHotkeyAction()
    {
        return InputManager.PlayerControls.ShopActions.Cancel;
    }


}
