/*
 * Runs a shop station that collects synergy tokens until a set count is reached, then turns the
 * last token's recipe into a food item. Tokens can arrive by drag and drop, by hotkey, or through
 * the auto button. Tokens before the last are held in tokensList and taken from the shop straight
 * away. The final token goes through CookNewItem, which moves any existing food to the bag, spawns
 * the new item, records it in BagData and clears the held tokens. Held tokens go back to the shop
 * on destroy, or one at a time through GiveBackTokenIndex. Unity callbacks drive the tooltips, the
 * input state and the fade of the token slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class CookerController : ShopkeeperBase, ISelectHandler, IDeselectHandler,
    IDropHandler, IPointerEnterHandler, IPointerExitHandler, IHotkeyObject, ITooltipHaver
{
    [SerializeField]
    private CanvasGroup slotsGroup;

    [SerializeField]
    private ShopItemCellImage itemImage;

    [SerializeField]
    private PartyItem itemSlot;

    /// <summary>
    /// One image per held token, filled in tokensList order; slots past the list count show the
    /// transparent color.
    /// </summary>
    [SerializeField]
    private List<Image> imageSlots = new List<Image>();

    [SerializeField]
    private List<SynergyFood> synergyFoodList = new List<SynergyFood>();

    [SerializeField]
    private GameObject cookingFx;

    [SerializeField]
    private AudioClip cookingSfx;

    /// <summary>
    /// Also caps tokensList: once it holds this many, drops and hotkeys are refused.
    /// </summary>
    [SerializeField]
    private int numberOfItemsToTrigger = 3;


    /// <summary>
    /// Current and target alpha of slotsGroup; Update eases the first toward the second.
    /// </summary>
    private float currentCellsFade;
    private float targetAlpha;

    /// <summary>
    /// Tokens already taken from the shop but not yet cooked, so they must be given back if they
    /// are not consumed.
    /// </summary>
    private readonly List<SynergyData> tokensList = new List<SynergyData>();
    public Selectable Selectable { get; set; }
    private readonly float fadeDelay = 0.05f; //Seconds

    private InputStateBase inputState;

    /// <summary>
    /// Guards CookNewItem against re-entry; every path out of it resets this to false.
    /// </summary>
    private bool isCooking;
    /// <summary>
    /// Same re-entry guard for AutoConsumeToken, reset on each return path.
    /// </summary>
    private bool autoTokenFlag;

    private void Awake() {
        // Created once, then pushed to InputManager on select and removed on deselect.
        inputState = new CookerInputState(gameObject);
        Selectable = GetComponent<Selectable>();
    }

    private void Start() {
        foreach (Image image in imageSlots) {
            image.sprite = null;
            image.color = ColorManager.Instance.GetKeyColor("transparent");
        }

        targetAlpha = 0f;

        // Shows whatever item BagData still holds as the cooked item.
        itemSlot.SetItem(BagData.Instance.CookItem, false);
        // Selling the slot's item clears BagData.CookItem, so it is not shown again next Start.
        itemSlot.OnSetSold += ClearBag;

        if (!autoBtn) { return; }
        // Existing listeners are dropped so a click runs only AutoConsumeToken.
        autoBtn.onClick.RemoveAllListeners();
        autoBtn.onClick.AddListener(AutoConsumeToken);
    }

    protected override void OnEnable() {
        base.OnEnable();
        if (!autoBtn) { return; }
        (SynergyData, int)? result = HeroFastLevelUp.GetLowestPriorityTokenGlobal();
        autoBtn.interactable = result != null;
    }

    private void ClearBag() {
        BagData.Instance.CookItem = null;
    }

    public void OnDrop(PointerEventData eventData) {
        ReceiveShopObject(eventData.pointerDrag);
    }

    private void OnDestroy() {
        // Each held token goes back one at a time, so tokens held but never cooked are not lost.
        if (tokensList.Count > 0) {
            foreach (SynergyData token in tokensList) {
                ShopData.Instance.AddTokens(new ValueTuple<SynergyData, int>(token, 1));
            }
        }
    }

    private void CookNewItem(ItemData itemRef, SynergyData incomingToken) {
        if (isCooking) {
            return;
        }

        isCooking = true;

        // An earlier cooked item must leave the slot first; if the bag refuses it, the cook aborts
        // and the held tokens stay held.
        if (itemSlot.ItemDataL) {
            // Move Current Item to the Bag only if there's space
            if (!BagData.Instance.SendItemToBag(itemSlot.ItemDataL)) {
                isCooking = false;
                return;
            }

            var bag = FindFirstObjectByType<ShopBag>();
            if (bag) {
                bag.Refresh();
            }
        }


        ItemData itemGO = Instantiate(itemRef, BagData.Instance.ItemHolder);
        BagData.Instance.CookItem = itemGO;
        // Only the final token is taken from the shop here; earlier ones were taken when they were
        // held.
        ShopData.Instance.RemoveTokens(new ValueTuple<SynergyData, int>(incomingToken, 1));


        //Refresh Token UI
        if (!tokensList.Contains(incomingToken)) {
            tokensList.Add(incomingToken);
        }

        for (int i = 0; i < imageSlots.Count; i++) {
            if (i < tokensList.Count) {
                imageSlots[i].sprite = tokensList[i].Sprite;
                imageSlots[i].color = tokensList[i].Color;
            } else {
                imageSlots[i].sprite = null;
                imageSlots[i].color = ColorManager.Instance.GetKeyColor("transparent");
            }
        }

        itemImage.SetItem(itemGO);
        itemSlot.SetItem(itemGO, false);
        // A target of 0 makes Update fade the token slots out and then deactivate them.
        targetAlpha = 0f;
        // The effect object is spawned on the slot and destroyed 2 seconds later.
        Destroy(Instantiate(cookingFx, itemSlot.transform), 2f);

        SoundManager.Play(cookingSfx, AudioVolumes.ShopVolume);
        // Held tokens are discarded, not returned, since they were already removed from the shop.
        ConsumeSelectedTokens();
        isCooking = false;
    }

    /// <summary>
    /// Returns the held token at _index to the shop and re-packs the images: with [A, B] held,
    /// index 0 leaves B in the first slot and the second slot transparent. An index outside the
    /// list throws ArgumentOutOfRangeException.
    /// </summary>
    public void GiveBackTokenIndex(int _index) {
        ShopData.Instance.AddTokens(new ValueTuple<SynergyData, int>(tokensList[_index], 1));

        tokensList.RemoveAt(_index);
        foreach (Image image in imageSlots) {
            image.sprite = null;
            image.color = ColorManager.Instance.GetKeyColor("transparent");
        }

        int i = 0;
        foreach (Image image in imageSlots) {
            if (tokensList.Count > i) {
                image.sprite = tokensList[i].Sprite;
                image.color = tokensList[i].Color;
            }

            ++i;
        }
    }

    private void ConsumeSelectedTokens() {
        foreach (Image image in imageSlots) {
            image.sprite = null;
            image.color = ColorManager.Instance.GetKeyColor("transparent");
        }

        tokensList.Clear();
    }


    private void Update() {
        // Within 0.1 of the target it snaps and shows the group only for a positive alpha.
        if (Mathf.Abs(currentCellsFade - targetAlpha) < 0.1f) {
            currentCellsFade = targetAlpha;
            slotsGroup.gameObject.SetActive(currentCellsFade > 0);
            return;
        }

        float currentTime = Time.deltaTime;

        // Lerp factor is deltaTime / 0.05: at 60 fps (about 0.0167 s) it closes about a third of
        // the gap per frame; Mathf.Lerp clamps factors above 1, so a slow frame lands on the
        // target.
        var i = currentTime * (1 / fadeDelay);
        currentCellsFade = Mathf.Lerp(currentCellsFade, targetAlpha, i);
        slotsGroup.alpha = currentCellsFade;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        AudioMenuOpener.Play(Data.SoundType.TOOLTIP_OPEN);
        // While something is dragged, only the token or hero tooltip can show; the base tooltip is
        // for an empty hover.
        if (eventData.pointerDrag) {
            var tokenDisplay = eventData.pointerDrag.GetComponent<ShopTokenDisplay>();
            if (tokenDisplay) {
                // A token with no matching recipe shows no item tooltip.
                SynergyFood recipe = synergyFoodList.FirstOrDefault(x => x.Synergy == tokenDisplay.Data);
                if (recipe != null) {
                    TooltipManager.Instance?.SetUpTooltipItem(recipe.Food,
                        $"{LeanLocalization.GetTranslationText("itemTitle_" +
                            recipe.Food.Name)}", "", "",
                        LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
                }
            }


            var heroOrb = eventData.pointerDrag.GetComponent<ShopHero>();
            var hero = eventData.pointerDrag.GetComponent<PartyHero>();
            if (heroOrb || hero) {
                TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Cooker"),
                    LeanLocalization.GetTranslationText("Cooker_Hero_Drag"), "",
                    LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
                return;
            }

            return;
        }

        TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Cooker"),
            LeanLocalization.GetTranslationText("Cooker_Base_Drag"), "",
            LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
    }

    public void OnPointerExit(PointerEventData eventData) {
        TooltipManager.Instance.End();
    }

    public override bool ReceiveShopObject(GameObject receivingObject) {
        if (receivingObject == null) {
            return false;
        }

        // Only token displays are accepted, and never once the held list is full.
        var incomingToken = receivingObject.GetComponent<ShopTokenDisplay>();
        if (!incomingToken || tokensList.Count >= numberOfItemsToTrigger) {
            return false;
        }


        // Earlier tokens are held and taken from the shop; with a trigger of 3 and 2 held, the
        // third token cooks.
        if (tokensList.Count + 1 == numberOfItemsToTrigger) {
            SynergyFood recipe = synergyFoodList.FirstOrDefault(x => x.Synergy == incomingToken.Data);
            // A last token with no recipe is refused, and nothing is held or removed.
            if (recipe == null) {
                return false;
            }
            CookNewItem(recipe.Food, incomingToken.Data);
        } else {
            tokensList.Add(incomingToken.Data);
            ShopData.Instance.RemoveTokens(new ValueTuple<SynergyData, int>(incomingToken.Data, 1));
        }

        incomingToken.OnPointerUp(null);
        return true;
    }

    /// <summary>
    /// Applies the same type and capacity checks as ReceiveShopObject but not its recipe lookup, so
    /// true does not guarantee the final token is accepted.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject) {
        if (selectedObject == null) {
            return false;
        }

        var incomingToken = selectedObject.GetComponent<ShopTokenDisplay>();
        if (!incomingToken || tokensList.Count >= numberOfItemsToTrigger) {
            return false;
        }

        return true;
    }

    public void OnSelect(BaseEventData eventData) {
        AudioMenuOpener.Play(Data.SoundType.TOOLTIP_OPEN);
        InputManager.AddState(inputState);
    }

    public void OnDeselect(BaseEventData eventData) {
        InputManager.RemoveState(inputState);
    }

    public void ShowTooltip() {
        TooltipManager.SetControllerPosition(transform.position);
        TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("The Cooker"),
            LeanLocalization.GetTranslationText("Cooker_Base_Drag"), "",
            LeanLocalization.GetTranslationText("ShopkeepersHotkeyInfo"));
    }

    public void HideTooltip() {
        TooltipManager.Instance.End();
    }

    public void AutoConsumeJoystick(InputAction.CallbackContext context) {
        AutoConsumeToken();
    }


    public override void AutoConsumeToken() {
        if (autoTokenFlag) {
            return;
        }

        autoTokenFlag = true;

        // With a full bag, the item already in the slot could not be moved out, so the player is
        // warned before any token is taken.
        if (BagData.Instance.IsBagFull() && itemSlot.ItemDataL != null) {
            WarningManager.SetMessage("ShopKeeperWarningCooker");
            autoTokenFlag = false;
            return;
        }

        (SynergyData, int)? result = tokensList.Count + 1 < numberOfItemsToTrigger ? HeroFastLevelUp.GetAndRemoveLowestPriorityTokenGlobal() : HeroFastLevelUp.GetLowestPriorityTokenGlobal();
        if (result == null) {
            autoTokenFlag = false;
            return;
        }

        SynergyData tokenData = result.Value.Item1;
        // Added before the count check so that this token can bring the list to the trigger.
        tokensList.Add(tokenData);
        SoundManager.Play(cookingSfx, AudioVolumes.ShopVolume);

        if (tokensList.Count >= numberOfItemsToTrigger) {
            // The recipe comes from the last token alone; the earlier held tokens only count
            // toward the total.
            SynergyFood recipe = synergyFoodList.FirstOrDefault(x => x.Synergy == tokenData);
            if (recipe != null) {
                CookNewItem(recipe.Food, tokenData);
            }
        }

        ShopTokenPanel.Instance.RefreshTokens();
        autoTokenFlag = false;

        // Check for shop interactability
        (SynergyData, int)? check = HeroFastLevelUp.GetLowestPriorityTokenGlobal();
        // Only disables the button; OnEnable is where it is switched back on.
        if (check == null && autoBtn) {
            autoBtn.interactable = false;
        }
    }

    public InputAction GetHotkeyAction() {
        return InputManager.PlayerControls.ShopActions.Cancel;
    }
}

/// <summary>
/// Pairs a token type with the food it cooks into; lookups use the first matching entry.
/// </summary>
[Serializable]
public class SynergyFood
{
    public SynergyData Synergy;
    public ItemData Food;
}
