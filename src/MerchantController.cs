/*
 * Trades one shop token for one randomly rolled merchant item, once until the reveal is reset.
 * Tokens arrive by drag and drop (OnDrop here or a MerchantTransferDrag area), by the auto button,
 * or through hotkeys checked by HotkeyCanReceive. The drop and auto-button paths end in
 * InsertToken, which only runs while BagData.Instance.MerchantRevealed is false. That flag and
 * BagData.Instance.MerchantItem are the shared state: Start clears them for a fresh shop or
 * redraws the revealed item, and the output's events keep MerchantItem in step with what is shown.
 */
using Audio;
using Data;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MerchantController : ShopkeeperBase, ISelectHandler, IDropHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IHotkeyObject, ITooltipHaver
{
    [SerializeField] private ShopItem itemOutput;
    [SerializeField] private GameObject outputObject;
    [SerializeField] private GameObject merchantFx;
    [SerializeField] private AudioClip merchantSfx;
    [SerializeField] private AudioClip merchantSfxLaugh;
    [SerializeField] private Image courtain;
    [SerializeField] private Sprite courtainSprite;
    [SerializeField] private BounceOnTrigger bouncer;
    public Selectable Selectable { get; set; }

    private InputStateBase inputState;

    private void Awake()
    {
        // The input state is built once, so OnSelect and OnDeselect add and remove the same
        // instance.
        inputState = new MerchantInputState(this.gameObject);
        Selectable = GetComponent<Selectable>();
    }

    private void Start()
    {
        print($"Mechant Start 1 {ShopData.Instance.CanRefreshShop} && {!ShopData.Instance.ShopSave}");
        // A refreshable shop with no shop save counts as a new visit: the reveal is reset and any
        // item left from before is destroyed. Otherwise a revealed merchant is redrawn with
        // loading set, which skips the effect and bounce.
        if (ShopData.Instance.CanRefreshShop && !ShopData.Instance.ShopSave)
        {
            BagData.Instance.MerchantRevealed = false;
            print($"Mechant Start 2 {BagData.Instance.MerchantItem}");
            if (BagData.Instance.MerchantItem)
            {
                print("Mechant Start 3");
                Destroy(BagData.Instance.MerchantItem);
                BagData.Instance.MerchantItem = null;
            }
        }
        else
        {
            if (BagData.Instance.MerchantRevealed)
            {
                print($"Mechant Start 4 {BagData.Instance.MerchantRevealed}");
                // MerchantItem may be null here, for example after a sale; ShowItem then shows the
                // sold state.
                ShowItem(BagData.Instance.MerchantItem, true);
            }
        }

        print($"Mechant Start 5 {BagData.Instance.MerchantItem}");
        // These handlers are attached after the restore above, so an OnSetItem raised during that
        // ShowItem call reaches no handler here. Each later item is stored and saved at once; a
        // sale clears the stored item.
        itemOutput.OnSetItem += (itemData) =>
        {
            BagData.Instance.MerchantItem = itemData;
            WickedSaveManager.Instance.SaveAll();
        };
        
        itemOutput.OnSetSold += () =>
        {
            BagData.Instance.MerchantItem = null;
        };

        // autoBtn comes from the base class and may be unassigned, in which case no button wiring
        // happens.
        if (!autoBtn)
            return;
        
        autoBtn.onClick.RemoveAllListeners();
        autoBtn.onClick.AddListener(AutoConsumeToken);
        // The button is usable only while some token exists and the merchant is still hidden.
        autoBtn.interactable = HeroFastLevelUp.GetLowestPriorityTokenGlobal().HasValue && !BagData.Instance.MerchantRevealed;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!autoBtn)
            return;
        
        // Checked again on each enable, since tokens or the reveal may have changed while
        // disabled.
        var token = HeroFastLevelUp.GetLowestPriorityTokenGlobal();
        autoBtn.interactable = token.HasValue && !BagData.Instance.MerchantRevealed;
    }

    public void OnDrop(PointerEventData eventData)
    {
        ReceiveShopObject(eventData.pointerDrag);
    }

    private void InsertToken(SynergyData tokenData)
    {
        ShopData.Instance.RemoveTokens((tokenData, 1));
        ShopTokenPanel.Instance.RefreshTokens();
        SoundManager.Play(merchantSfx, AudioVolumes.ShopVolume);
        SoundManager.Play(merchantSfxLaugh, AudioVolumes.ShopVolume);

        BagData.Instance.MerchantRevealed = true;
        // Only the Rarity of a progress-based random item is used, to pick a merchant item, which
        // is instantiated under the bag's item holder.
        ItemData item = Instantiate(ItemManager.GetMerchantItem(ItemManager.Instance.GetRandomItemBasedOnProgress().Rarity), BagData.Instance.ItemHolder);

        if (autoBtn)
        {
            // MerchantRevealed was just set true, so this always disables the button.
            autoBtn.interactable = !BagData.Instance.MerchantRevealed;
        }
        
        ShowItem(item);
    }
    
    [ContextMenu("Debug Item")]
    private void DebugItem()
    {
        ItemData item = Instantiate(ItemManager.GetMerchantItem(ItemManager.Instance.GetRandomItemBasedOnProgress().Rarity), BagData.Instance.ItemHolder);
        ShowItem(item);
    }

    /// <summary>
    /// Swaps the curtain sprite and stops it catching raycasts, then shows the item or, for a null
    /// item, the sold state. With loading true it returns before the effect and bounce, for
    /// redrawing saved state.
    /// </summary>
    public void ShowItem(ItemData itemToShow, bool loading = false)
    {
        courtain.sprite = courtainSprite;
        courtain.raycastTarget = false;
        outputObject.SetActive(true);
        if (itemToShow)
        {
            itemOutput.SetItem(itemToShow);
        }
        else
        {
            itemOutput.SetSold();
        }

        if(loading)
            return;
        
        // The effect is parented to the output and destroyed after 2 seconds.
        Destroy(Instantiate(merchantFx, itemOutput.transform), 2f);
        bouncer.AnimateBounce();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.Selected);

        // While a token is dragged over the merchant the drag hint shows; with nothing dragged the
        // hint depends on whether the item is revealed.
        if (eventData.pointerDrag)
        {
            var tokenDisplay = eventData.pointerDrag.GetComponent<ShopTokenDisplay>();
            if (tokenDisplay)
            {
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Merchant"), LeanLocalization.GetTranslationText("Merchant_Base_Drag"), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
            }
        }
        else
        {
            if (BagData.Instance.MerchantRevealed)
            {
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Merchant"), LeanLocalization.GetTranslationText("Merchant_Base_Open"), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
            }
            else
            {
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Merchant"), LeanLocalization.GetTranslationText("Merchant_Base_Drag"), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public override bool ReceiveShopObject(GameObject receivingObject)
    {
        if (receivingObject == null)
            return false;

        var tokenDisplay = receivingObject.GetComponent<ShopTokenDisplay>();
        // Only a token is taken, and only before the reveal; anything else returns false so the
        // caller knows the drop was not used.
        if (tokenDisplay && !BagData.Instance.MerchantRevealed)
        {
            InsertToken(tokenDisplay.Data);
            tokenDisplay.OnPointerUp(null);
            return true;
        }

        return false;
    }

    public bool HotkeyCanReceive(GameObject selectedObject)
    {
        var tokenDisplay = selectedObject.GetComponent<ShopTokenDisplay>();
        // Same rule as ReceiveShopObject, checked before a hotkey transfer.
        return tokenDisplay && !BagData.Instance.MerchantRevealed;
    }

    public void ShowTooltip()
    {
        // Controller tooltips are anchored at the merchant's position, as there is no pointer.
        var rt = this.transform.position;
        TooltipManager.SetControllerPosition(rt);
        if (BagData.Instance.MerchantRevealed)
        {
            TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Merchant"), LeanLocalization.GetTranslationText("Merchant_Base_Open"), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
        }
        else
        {
            TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Merchant"), LeanLocalization.GetTranslationText("Merchant_Base_Drag"), "", LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
        }
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }

    public void OnSelect(BaseEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.Selected);
        // Selecting pushes the merchant's input state and deselecting removes it, so its hotkeys
        // apply only while selected.
        InputManager.AddState(inputState);
    }
    
    public void OnDeselect(BaseEventData eventData)
    {
        InputManager.RemoveState(inputState);
    }

    public override void AutoConsumeToken()
    {
        if (BagData.Instance.MerchantRevealed)
            return;
        
        // The lowest-priority token held anywhere is used; a null result means no token and
        // nothing happens.
        var token = HeroFastLevelUp.GetLowestPriorityTokenGlobal();
        if (token == null)
            return;

        InsertToken(token.Value.Item1);
    }

    /// <summary>
    /// The hotkey for this keeper is the shop Cancel action.
    /// </summary>
    public InputAction GetHotkeyAction() => InputManager.PlayerControls.ShopActions.Cancel;
}
