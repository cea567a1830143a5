/*
 * Drives a side panel that shows tooltips for party heroes, shop heroes, items, synergies, tokens,
 * mutations and deities. When ClassicTooltips.Enabled is set, each request is handed to
 * TooltipManager instead. Otherwise the Show and SetUp entry points clear old content through
 * ResetText and build a title and cells from localization keys passed through
 * TooltipTextFormatting. They then open the panel either in hero mode (PartyHeroShowTooltip,
 * ShopHeroShowTooltip) or in a mode with restricted tabs (OpenSideToolTipItem,
 * OpenSideToolTipDeity, OpenSideToolDreekScore). Cells go into the MainProfile, StatView, Skills
 * or Pets scroll views and are tracked in statusList so the next reset destroys them.
 * currentDisplaying, currentTabButton, currentHero and currentSlotHero are shared state: ChangeTab
 * reads them to redraw the hero after a tab switch, and the level-up and tab-cycling input
 * handlers check them before acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Game.Notifications;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Every enabled instance registers itself in a static list. HotkeyCanReceive and GetHotkeyAction
/// at the end of the class fulfil the IHotkeyObject contract.
/// </summary>
public class SideToolTipManager : MonoBehaviour, IHotkeyObject
{
    /// <summary>
    /// Managers in the order they were enabled. OnEnable appends and OnDisable removes, so the list
    /// holds only enabled instances.
    /// </summary>
    private static readonly List<SideToolTipManager> _instances = new List<SideToolTipManager>();

    /// <summary>
    /// Returns the most recently enabled manager, or null when none is enabled. For example, if A
    /// and then B are enabled, Instance is B; disabling B makes it A again.
    /// </summary>
    public static SideToolTipManager Instance
    {
        get
        {
            if (_instances.Count > 0)
            {
                return _instances[_instances.Count - 1];
            }

            return null;
        }
    }

    /// <summary>
    /// What the panel currently shows. ChangeTab redraws only for HERO and SHOP_HERO. Tab cycling
    /// does nothing under ITEM or DESCRIPTION. Under ITEM, CreateTextCell routes every cell into
    /// MainProfile whatever its type.
    /// </summary>
    public enum CurrentFocus
    {
        HERO,
        SHOP_HERO,
        ITEM,
        DESCRIPTION
    }

    [Header("----DESCRIPTION----")] public TextMeshProUGUI title;
    public TextMeshProUGUI sinergy;
    public TextMeshProUGUI description;
    public TextMeshProUGUI smalText;
    /// <summary>
    /// Every generated text cell, separation bar and skill card. ResetText destroys them and
    /// empties the list.
    /// </summary>
    public List<GameObject> statusList;
    public List<AlertIconEntity> NotificationAlerts = new();
    public GameObject statusPrefab;
    public Transform statusParent;
    public TextMeshProUGUI HpText;
    public TextMeshProUGUI DefenseText;
    public ScrollRect MainProfile;
    public ScrollRect StatView;
    public ScrollRect Skills;
    public ScrollRect Pets;
    public bool ItemNavigation;
    [SerializeField] private ShopHeroItems heroItemBag;
    [SerializeField] public GameObject Panel;
    [SerializeField] private GameObject SeparationBar;
    [SerializeField] private GameObject Bag;
    [SerializeField] private HeroCrownControllerDisplay crownList;
    /// <summary>
    /// Awake wires indices 0 to 3, so the list needs at least four buttons. Index 3 is the pet tab,
    /// which CreatePetTooltip shows and ResetText hides.
    /// </summary>
    [SerializeField] private List<Button> TabButtons;
    /// <summary>
    /// Tag objects built by UpdateTags. They are destroyed at the start of its next call.
    /// </summary>
    private List<GameObject> CreatedTags = new(100);

    /// <summary>
    /// Set by each Show and Open path and by UpdateCurrentDisplay. It starts as HERO, the enum's
    /// default value.
    /// </summary>
    private CurrentFocus currentDisplaying;

    private ShopHeroItems currentBagShownSide;

    public List<PartyItem> ItemDisplay;
    /// <summary>
    /// When on, ResetText and CreateTextCell do nothing, OpenSideToolTipItem stops early, and the
    /// hero openers stop early once a hero is shown, so the displayed content stays put.
    /// </summary>
    public Toggle LockedToggle;
    /// <summary>
    /// The hero whose OnItemChange event is subscribed through SetHero. It is set to null in the
    /// item, deity and Dreek score modes.
    /// </summary>
    public HeroDataRework currentHero;
    /// <summary>
    /// The party slot behind the current hero tooltip; it is null for shop heroes. Fast level-up
    /// needs it, and CloseSideTooltip moves UI selection back to it.
    /// </summary>
    public PartyHero currentSlotHero;

    public List<SideToolTipScrollView> Tabs;
    public LevelBarUI levelBarDisplay;

    public GameObject canLevelUpIcon;

    public List<Image> SynergyIcons;
    public List<TextMeshProUGUI> SynergyText;
    [SerializeField] private Button CloseButton;
    public TooltipCell SkillPreset;
    [SerializeField] private Transform TagsParent;
    [SerializeField] private TextMeshProUGUI TagsPrefab;

    public bool DisableSeparationBars;

    public Action<HeroDataRework> OnHeroTooltipOpen;
    /// <summary>
    /// Index used for both Tabs and TabButtons, so the two lists must line up.
    /// </summary>
    private int currentTabButton;

    [SerializeField] private TextMeshProUGUI FlavorText;

    [SerializeField] [FormerlySerializedAs("TABSTuto")] [FormerlySerializedAs("PressTabText")]
    public GameObject GamePadUIFastLevelUp;

    public GameObject GamePadUITabNavigation;

    [SerializeField] [FormerlySerializedAs("WheelIcon")]
    public GameObject GamepadUIAnalogStick;

    [SerializeField] private GameObject hotkeyIndicator;

    [SerializeField] private List<GameObject> scrollHotkeyIndicators = new();

    public GameObject KeyboardPgUp;

    private bool IsSynergy;

    //crownpendium scroll
    public bool crownpendiumRect;


    private bool FixedMainScrollTransform = true;

    /// <summary>
    /// True once CreatePetTooltip has added a pet card since the last ResetText. Hero displays step
    /// back from tab 3 when it is false.
    /// </summary>
    private bool hasPet;

    public ShopHeroItems GetItensHolder()
    {
        return heroItemBag;
    }

    /// <summary>
    /// Returns null when no bag is assigned or when the bag holds no items.
    /// </summary>
    public PartyItem GetFirstItem()
    {
        if (heroItemBag)
        {
            return heroItemBag.GetItems().FirstOrDefault();
        }

        return null;
    }

    /// <summary>
    /// Binds the first four tab buttons to tabs 0 to 3. Each lambda captures a literal index, so
    /// there is no shared loop variable.
    /// </summary>
    private void Awake()
    {
        TabButtons[0].onClick.AddListener(() => { ChangeTab(0); });
        TabButtons[1].onClick.AddListener(() => { ChangeTab(1); });
        TabButtons[2].onClick.AddListener(() => { ChangeTab(2); });
        TabButtons[3].onClick.AddListener(() => { ChangeTab(3); });
        currentTabButton = 0;
    }

    /// <summary>
    /// Closes the panels of every manager that is already enabled before registering this one, so
    /// only the newest manager, the one Instance returns, keeps an open panel.
    /// </summary>
    private void OnEnable()
    {
        foreach (SideToolTipManager sideToolTip in _instances)
        {
            sideToolTip.CloseSideTooltip();
        }

        _instances.Add(this);
        if (FixedMainScrollTransform)
        {
            ChangeTab(0);
        }

        // Hooks the next-tab and fast level-up actions. OnDisable removes the same handlers, so
        // enable and disable must stay paired or the handlers run twice.
        InputManager.PlayerControls.ShopActions.ChangeTabNextR1.performed += ChangeNextTabsWithJoystick;
        InputManager.PlayerControls.ShopActions.FastLevelUp.performed += AutoLevelUpShortcut;
    }

    private void OnDisable()
    {
        _instances.Remove(this);

        // Clears currentHero, which also drops the OnItemChange subscription so a disabled manager
        // no longer reacts to item changes.
        SetHero(null);

        // Restores the bag to active and fully opaque, so the next open does not start hidden.
        // This relies on Start having added the CanvasGroup.
        heroItemBag.gameObject.SetActive(true);
        heroItemBag.GetComponent<CanvasGroup>().alpha = 1;

        InputManager.PlayerControls.ShopActions.ChangeTabNextR1.performed -= ChangeNextTabsWithJoystick;
        InputManager.PlayerControls.ShopActions.FastLevelUp.performed -= AutoLevelUpShortcut;
    }

    public GameObject GetCloseBtn()
    {
        return CloseButton.gameObject;
    }

    /// <summary>
    /// Does nothing when the panel is missing or already inactive. That makes it harmless to call
    /// from OnEnable for every registered manager.
    /// </summary>
    public void CloseSideTooltip()
    {
        if (!Panel || !Panel.activeInHierarchy)
        {
            return;
        }

        Panel.SetActive(false);

        if (currentSlotHero != null)
        {
            // Hands selection back to the slot that opened the tooltip and forgets it, so a later
            // close does not reselect a stale slot.
            EventSystem.current.SetSelectedGameObject(currentSlotHero.gameObject);
            currentSlotHero = null;
        }
    }

    private void CloseSidetooltipShortcut(InputAction.CallbackContext context)
    {
        if (PartyHero.currentPicked)
        {
            return;
        }

        if (PartyItem.currentPicked)
        {
            return;
        }

        CloseSideTooltip();
    }

    /// <summary>
    /// Hides every tab view, shows the chosen one and, in hero modes, rebuilds the hero chrome for
    /// the new tab. For example, ChangeTab(1) while showing a party hero calls
    /// PartyHeroShowTooltip, which also toggles the bag so it is only visible on tab 0.
    /// </summary>
    public void ChangeTab(int tabID)
    {
        foreach (SideToolTipScrollView scrollview in Tabs)
        {
            scrollview.gameObject.SetActive(false);
        }

        currentTabButton = tabID;
        Tabs[currentTabButton].gameObject.SetActive(true);
        // PartyHeroShowTooltip can call GoToPreviousTab, which calls back into this method. That
        // second pass lands on a tab that is not 3, so the nesting stops there.
        if (currentDisplaying == CurrentFocus.HERO)
        {
            PartyHeroShowTooltip(currentHero);
        }
        else if (currentDisplaying == CurrentFocus.SHOP_HERO)
        {
            ShopHeroShowTooltip(currentHero);
        }

        // The main scroll rect is re-anchored and the scroll hints are refreshed after every
        // switch, because the newly active tab may have a different content height.
        AnchorMainScrollRect();
        UpdateScrollHotkeys();
    }

    /// <summary>
    /// Resets to tab 0 and clears alerts without redrawing the hero or re-anchoring MainProfile.
    /// </summary>
    public void ChangeTab()
    {
        foreach (SideToolTipScrollView scrollview in Tabs)
        {
            scrollview.gameObject.SetActive(false);
        }

        currentTabButton = 0;
        Tabs[currentTabButton].gameObject.SetActive(true);
        ResetAlerts();

        UpdateScrollHotkeys();
    }

    /// <summary>
    /// Ensures the bag has a CanvasGroup. DisableHeroBagDisplay, PartyHeroShowTooltip and OnDisable
    /// all hide or show the bag through that group.
    /// </summary>
    private void Start()
    {
        levelBarDisplay.AutoLevel.onClick.AddListener(AutoLevelUpFunction);
        if (!heroItemBag.GetComponent<CanvasGroup>())
        {
            heroItemBag.gameObject.AddComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// Waits until the end of the frame so the layout has settled whether the active tab's
    /// scrollbar is shown, then shows or hides every scroll hint to match.
    /// </summary>
    private void UpdateScrollHotkeys()
    {
        StartCoroutine(WickedExtensions.WaitEndFrame(() =>
        {
            bool shouldShowScroll = HasVerticalScroll(Tabs[currentTabButton].myScroll);
            scrollHotkeyIndicators.ForEach(x => { x.SetActive(shouldShowScroll); });
        }));
    }

    private void UpdateGamepadUI(bool disable)
    {
        if (!GamePadUIFastLevelUp || !GamePadUITabNavigation || !GamepadUIAnalogStick)
        {
            return;
        }

        if (WickedSaveManager.CurrentGameMode == "Tutorial")
        {
            GamePadUIFastLevelUp.gameObject.SetActive(currentTabButton == 0 && currentHero != null &&
                                                      currentDisplaying == CurrentFocus.HERO);
            return;
        }


        GamePadUIFastLevelUp.SetActive(false);
        GamepadUIAnalogStick.SetActive(false);
        KeyboardPgUp.SetActive(false);

        if (InputManager.LastDeviceUsed == DeviceType.Keyboard)
        {
            KeyboardPgUp.SetActive(currentHero != null && HasVerticalScroll(Tabs[currentTabButton].myScroll));
            return;
        }

        if (InputManager.IsLastDeviceGamepad)
        {
            GamePadUIFastLevelUp.SetActive(canLevelUpIcon.activeSelf && currentTabButton == 0 &&
                                           currentSlotHero);
            GamepadUIAnalogStick.SetActive(currentHero != null && HasVerticalScroll(Tabs[currentTabButton].myScroll));
        }
    }

    /// <summary>
    /// A ScrollRect counts as scrollable when its vertical scrollbar object is active in the
    /// hierarchy. A null rect counts as not scrollable.
    /// </summary>
    private bool HasVerticalScroll(ScrollRect scrollRect)
    {
        if (scrollRect == null)
        {
            return false;
        }

        return scrollRect.verticalScrollbar.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Removes every listener on the auto-level button, including any added outside this class.
    /// </summary>
    private void OnDestroy()
    {
        levelBarDisplay.AutoLevel.onClick.RemoveAllListeners();
    }

    public void UpdateFlavorText(string value)
    {
        FlavorText.text = value;
    }

    /// <summary>
    /// Requires a party slot. If the hero can fast level up, it levels up and refreshes the
    /// display. Otherwise, if the hero has tokens, it spends them. Either way the slot re-checks
    /// its level-up state at the end.
    /// </summary>
    public void AutoLevelUpFunction()
    {
        if (currentSlotHero == null)
        {
            return;
        }

        // Moves selection onto the auto-level button so gamepad focus stays on it after the click.
        EventSystem.current.SetSelectedGameObject(levelBarDisplay.AutoLevel.gameObject);

        // The level-up is bracketed by the slot's StartWatchingLevelUp and StopWatchingLevelUp
        // calls, and the tooltip is rebuilt straight afterwards so the new level and tokens show.
        if (HeroFastLevelUp.CanFastLevelUp(currentHero))
        {
            currentSlotHero.StartWatchingLevelUp();
            HeroFastLevelUp.FastLevelUp(currentHero);
            currentSlotHero.StopWatchingLevelUp();

            PartyHeroShowTooltip(currentHero);

            canLevelUpIcon.gameObject.SetActive(HeroFastLevelUp.CanFastLevelUp(currentHero));

            // RefreshTooltip raises the level 2 or level 3 notice for the level reached.
            StartCoroutine(RefreshTooltip());

            // At level 3 the hero is unpicked. The coroutine runs on InputManager.Instance, so it
            // is not stopped when this component is disabled.
            if (currentHero.Level >= 3)
            {
                InputManager.Instance.StartCoroutine(UnpickHero(currentSlotHero));
            }
        }
        else if (HeroFastLevelUp.HaveAnyTokenToUse(currentHero))
        {
            // Spending tokens uses the same watch bracket and refresh, but it raises no
            // notifications and never unpicks the hero.
            currentSlotHero.StartWatchingLevelUp();
            HeroFastLevelUp.UsePossibleTokens(currentHero);
            currentSlotHero.StopWatchingLevelUp();
            PartyHeroShowTooltip(currentHero);
        }

        currentSlotHero.CanLevelUpCheck();
    }

    /// <summary>
    /// Input handler for the fast level-up action. It acts only when the picked hero is this
    /// panel's slot, a hero is shown, the panel is open and tab 0 is active.
    /// </summary>
    public void AutoLevelUpShortcut(InputAction.CallbackContext context)
    {
        if (PartyHero.currentPicked != currentSlotHero)
        {
            return;
        }

        if (!currentHero || !Panel.activeSelf || currentTabButton != 0)
        {
            return;
        }

        AutoLevelUpFunction();

        // In the tutorial, using the shortcut also ends the tutorial flow.
        if (WickedSaveManager.CurrentGameMode == "Tutorial")
        {
            TutorialFlow.Instance.ForceEnd();
        }
    }

    /// <summary>
    /// Waits for the end of the frame before popping the input state and reselecting the slot, so
    /// the current frame's input handling finishes first. A destroyed slot is skipped.
    /// </summary>
    private IEnumerator UnpickHero(PartyHero slotToUnpick)
    {
        yield return new WaitForEndOfFrame();
        InputManager.RemoveCurrentState();
        if (slotToUnpick)
        {
            EventSystem.current.SetSelectedGameObject(slotToUnpick.gameObject);
        }
    }

    /// <summary>
    /// Level 2 only raises a notification. Level 3 also rebuilds the party hero display one frame
    /// later from whichever slot is current at that point.
    /// </summary>
    private IEnumerator RefreshTooltip()
    {
        if (currentHero.Level == 2)
        {
            NotificationAlertManager.instance.RaiseLevel2Unlocked();
        }

        if (currentHero.Level == 3)
        {
            yield return new WaitForEndOfFrame();
            ShowPartyHero(currentSlotHero);
            NotificationAlertManager.instance.RaiseLevel3Unlocked();
        }
    }

    private void ChangeNextTabsWithJoystick(InputAction.CallbackContext context)
    {
        GoToNextTab();
    }

    /// <summary>
    /// Cycles forward to the next tab whose button is active, wrapping past the last index to 0. It
    /// is ignored in item and description modes and when the panel is closed.
    /// </summary>
    public void GoToNextTab()
    {
        if (currentDisplaying == CurrentFocus.ITEM || currentDisplaying == CurrentFocus.DESCRIPTION)
        {
            return;
        }

        if (!Panel || !Panel.activeSelf)
        {
            return;
        }

        // For example, with four buttons, current tab 2 and no pet (button 3 inactive), the loop
        // steps to 3, skips it and wraps to 0.
        do
        {
            currentTabButton += 1;
            if (currentTabButton >= TabButtons.Count)
            {
                currentTabButton = 0;
            }
        } while (!TabButtons[currentTabButton].gameObject.activeSelf);

        ChangeTab(currentTabButton);
        // StartCoroutine cannot start on an inactive GameObject, so the button pulse only runs
        // while this object is active. The sound plays either way.
        if (gameObject.activeSelf)
        {
            StartCoroutine(ScaleUpDownRoutine(TabButtons[currentTabButton].gameObject, 1.4f, 0.1f));
        }

        AudioMenuOpener.Play(Data.SoundType.ButtonPress);
    }

    private void ChangePreviousTabsWithJoystick(InputAction.CallbackContext context)
    {
        GoToPreviousTab();
    }

    /// <summary>
    /// Mirror of GoToNextTab moving backwards. Stepping below 0 wraps to the last index.
    /// </summary>
    public void GoToPreviousTab()
    {
        if (currentDisplaying == CurrentFocus.ITEM || currentDisplaying == CurrentFocus.DESCRIPTION)
        {
            return;
        }

        if (!Panel || !Panel.activeSelf)
        {
            return;
        }


        // For example, from tab 0 the loop wraps to 3 if the pet button is active, and otherwise
        // steps on to 2.
        do
        {
            currentTabButton -= 1;
            if (currentTabButton <= -1)
            {
                currentTabButton = TabButtons.Count - 1;
            }
        } while (!TabButtons[currentTabButton].gameObject.activeSelf);

        ChangeTab(currentTabButton);
        if (gameObject.activeSelf)
        {
            StartCoroutine(ScaleUpDownRoutine(TabButtons[currentTabButton].gameObject, 1.4f, 0.1f));
        }

        AudioMenuOpener.Play(Data.SoundType.ButtonPress);
    }

	/// <summary>
	/// Shared entry for classic-mode calls. It moves the controller position to the anchor when one
	/// is given, then returns TooltipManager.Instance for the caller to fill.
	/// </summary>
	private static TooltipManager Classic(Transform anchor = null)
	{

		if (anchor)
		{
			TooltipManager.SetControllerPosition(anchor.position);
		}
		return TooltipManager.Instance;
	}


	#region Party Hero & Items

	/// <summary>
	/// Show Tooltip for hero that is already in the party
	/// </summary>
	/// <param name="slothero">heroSlot holding the hero</param>
	public void ShowPartyHero(PartyHero slothero)
    {
		// Classic mode positions the tooltip on the slot and stops. Otherwise the content cells
		// are built first, then the hero chrome and panel are set up around them.
		if (ClassicTooltips.Enabled)
		{
			Classic(slothero.transform)?.SetHeroRework(slothero.HeroDataL);
			return;
		}
		BuildHeroContent(slothero.HeroDataL);
        PartyHeroShowTooltip(slothero);
    }

    /// <summary>
    /// Show tooltip for a hero in Shop/reward screen (Same as it being in shop.)
    /// </summary>
    /// <param name="heroData"></param>
    public void ShowShopHero(HeroDataRework heroData)
    {
		// Shop heroes get the same content build, but ShopHeroShowTooltip hides the level bar and
		// item bag.
		if (ClassicTooltips.Enabled)
		{
			Classic()?.SetHeroRework(heroData, isShop: true);
			return;
		}
        BuildHeroContent(heroData);
        ShopHeroShowTooltip(heroData);
    }

    /// <summary>
    /// Show tooltip for a hero in Shop/reward screen (Same as it being in shop.)
    /// </summary>
    public void ShowShopHero(ShopHero shopHero)
    {
		// Only positions the classic tooltip on the shop hero. The overload called next does the
		// classic fill without an anchor, so the position set here is the one that stays.
		if (ClassicTooltips.Enabled)
		{
			Classic(shopHero.transform);
		}
        ShowShopHero(shopHero.HeroDataL);
    }

    /// <summary>
    /// Show tooltip for item
    /// </summary>
    public void ShowShopItem(ItemData itemData)
    {
		// Item content is built before the panel switches into item mode.
		if (ClassicTooltips.Enabled)
		{
			Classic()?.ShowClassicItem(itemData);
			return;
		}
        BuildItemContent(itemData);
        OpenSideToolTipItem();
    }

    /// <summary>
    /// Show tooltip for dreek skill.
    /// </summary>
    public void ShowDreekBless(string textKey, bool isBless, AttributeController att)
    {
		// Title and three description lines come from textKey and textKey plus "1", "2" and "3".
		// Lines whose translation is blank are dropped by CreateTextCell. In DESCRIPTION mode
		// these cells go into the Skills view.
		if (ClassicTooltips.Enabled)
		{
			Classic()?.ShowClassicDreekBless(textKey, isBless, att);
			return;
		}
        print("START ShowDreekBless");
        // Focus is set before any cell is created, because CreateTextCell uses it to choose the
        // parent view.
        currentDisplaying = CurrentFocus.DESCRIPTION;
        ResetText();

        UpdateSinergiesDisplay(null);
        UpdateTitle(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(textKey), att));
        CreateTextCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(textKey + "1"), att), SideToolTipType.DREEKSKILL);
        CreateTextCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(textKey + "2"), att), SideToolTipType.DREEKSKILL);
        CreateTextCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(textKey + "3"), att), SideToolTipType.DREEKSKILL);

        // A blessing uses the key suffix "Skill" and a curse uses "SkillNegative". For a textKey
        // of X, the card title key becomes skillTitle_XSkill or skillTitle_XSkillNegative.
        string skillID = isBless ? textKey + "Skill" : textKey + "SkillNegative";
        CreateDeitySkillTooltip(
            TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + skillID), att),
            TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + skillID), att),
            TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + skillID), att),
            ""
        );
        // Opens the panel in deity mode on tab 1 with tab buttons hidden.
        OpenSideToolTipDeity();

        print("END ShowDreekBless");
    }

    /// <summary>
    /// Resets the side panel and notifies OnShrineChanged with the title and flavor before checking
    /// for classic mode, so shrine listeners and the reset run in both modes.
    /// </summary>
    public void ShowMythicGod(string textKey, List<string> skillsKeys, AttributeController att)
    {
        print("START ShowMythicGod");
        currentDisplaying = CurrentFocus.DESCRIPTION;
        ResetText();
        
        string title = TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(textKey), att);
        string flavor = TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(textKey + "1"), att);
        TooltipCell.OnShrineChanged?.Invoke(title, flavor);
        
        // In side mode every skill key gets a card in the Skills view, and then deity mode opens.
        if (ClassicTooltips.Enabled)
        {
            Classic()?.ShowClassicMythicGod(textKey, skillsKeys, att);
            return;
        }

        foreach (string skillsKey in skillsKeys)
        {
            CreateSkillTooltip(
                TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + skillsKey), att),
                TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + skillsKey), att),
                TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + skillsKey), att),
                ""
            );

        }
        OpenSideToolTipDeity();

        print("END ShowMythicGod");
    }

    /// <summary>
    /// Show the item tooltip from the shop.
    /// </summary>
    public void ShowShopItem(ShopItem shopItem)
    {
		if (ClassicTooltips.Enabled)
		{
			Classic(shopItem.transform);
		}
        ShowShopItem(shopItem.ItemDataL);
    }

    /// <summary>
    /// Show the item tooltip for the item the party has.
    /// </summary>
    public void ShowPartyItem(PartyItem partyItem)
    {
        // Party items are formatted against their holder's AttributeController when the item sits
        // on a hero with data. Otherwise att stays null.
        AttributeController att = null;
        if(partyItem.heroController && partyItem.heroController.HeroDataL)
        {
            att = partyItem.heroController.HeroDataL.GetComponent<AttributeController>();
        }

		if (ClassicTooltips.Enabled)
		{
			Classic(partyItem.transform)?.ShowClassicItem(partyItem.ItemDataL, attManager:att);
			return;
		}
        BuildItemContent(partyItem.ItemDataL, att);
        OpenSideToolTipItem();
    }

    /// <summary>
    /// build content SHOPITEMS/PAtYITEMS
    /// </summary>
    public void BuildItemContent(ItemData item, AttributeController attManager = null)
    {
        // A null item leaves the panel untouched. Otherwise focus is set to ITEM before the reset,
        // so every cell below lands in MainProfile at scale 1.
        if (item == null) return;
        currentDisplaying = CurrentFocus.ITEM;
        ResetText();

        //Time to override item is duel.
        if (DuelProgressManager.IsGameModeDuel && item.HasDuelOverride)
        {
            // In duel mode an item with an override is described entirely by its duel variant.
            item = item.DuelOverride;
        }

        string refineSuffix = item.Refine > 0 ? " +" + item.Refine : string.Empty;

        // The title takes the rarity's key color and a refine suffix; for example, Refine 2 gives
        // " +2" and Refine 0 gives nothing. The variant suffix built next is "_duel" in duel mode,
        // "_1" for Variant 1, and empty otherwise. It is passed with each skill lookup below.
        UpdateTitle($"<color={ColorManager.Instance.GetKeyHex(item.Rarity)}>{LeanLocalization.GetTranslationText("itemTitle_" + item.Name)}{refineSuffix}</color>");

        //upgraded elements have other descriptions too.
        string variantStr = DuelProgressManager.IsGameModeDuel
            ? "_duel"
            : (item.Variant > 0 ? "_" + item.Variant : string.Empty);

        // Attributes here.
        // Item Attributes
        foreach (ItemAux itemAux in item.itemEffects)
        {
            // Each effect may produce up to two lines: flat rounded to one decimal and multiplier
            // rounded to a whole percent. Effects whose attribute has no registered stat icon are
            // skipped.
            string attKey = itemAux.Attribute.Key;
            string icon = StatIconRegistry.GetStatIcon(attKey);
            if (icon == string.Empty)
            {
                continue;
            }
            // For example, Flat 2.46 becomes RoundToInt(24.6)/10 = 2.5, and Mult 10.4 becomes
            // "10%".
            AttributeValue value = itemAux.Attribute.Value;
            // Will print both i ff flat and mult are present.
            foreach (string valueStr in new []{((Mathf.RoundToInt(value.Flat * 10f) / 10f).ToString()), Mathf.RoundToInt(value.Mult) + "%" })
            {
                // Zero parts are dropped, so an effect with only a flat value produces one line. A
                // tiny flat value such as -0.04 also rounds to "0" and is dropped.
                if (valueStr is "0" or "0%")
                {
                    continue;
                }
                string text = "";
                // If Item requires any combination (not basic).
                if (!itemAux.Restrictions.IsEmpty())
                {
                    // The first restriction decides the prefix: a position word (front, back, left
                    // or right) uses the OnPosition text and anything else uses OnSynergy. Every
                    // restriction is then listed in its own color.
                    string firstRestriction = itemAux.Restrictions[0];
                    text += firstRestriction is "front" or "back" or "left" or "right"
                        ? LeanLocalization.GetTranslationText("OnPosition") + " "
                        : LeanLocalization.GetTranslationText("OnSynergy") + " ";

                    foreach (string restriction in itemAux.Restrictions)
                    {
                        text += $"{new ColoredText(LeanLocalization.GetTranslationText(restriction), ColorManager.Instance.GetKeyColor(restriction))} ";
                    }
                }

                text += icon;
                // Positive values get a colored "+". Negative strings already carry their "-", so
                // they get an empty prefix.
                text += new ColoredText(valueStr.StartsWith("-") ? "" : "+", ColorManager.Instance.GetKeyColor(attKey));
                text += new ColoredText(valueStr + " " + StatIconRegistry.GetStatName(attKey), ColorManager.Instance.GetKeyColor(attKey));
                // Party-wide effects are tagged with the translated "(PARTY)" text.
                if (itemAux.Group == ItemGroupType.Party)
                {
                    text = text + " " + LeanLocalization.GetTranslationText("(PARTY)");
                }

                // Because focus is ITEM, the ATRIBUTES type here still lands in MainProfile,
                // unscaled.
                CreateTextCell(text, SideToolTipType.ATRIBUTES);
            }
        }

        // skill
        if (item.Skill && item.Skill.TryGetComponent<TooltipColumnSetup>(out TooltipColumnSetup column))
        {
            // An item skill with a TooltipColumnSetup gets one card per preset in MainProfile. The
            // foreach casts each preset to TooltipPresetSkill, so every preset on it must be that
            // type.
            foreach (TooltipPresetSkill presetSkill in column.Presets)
            {
                CreateItemSkillTooltip(
                    TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + presetSkill.Title), attManager),
                    TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + presetSkill.Title, variantStr), attManager),
                    TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + presetSkill.Title, variantStr), attManager),
                    "");
            }
        }

        // Basic items get one card per distinct attribute key, so two effects on the same
        // attribute yield a single card.
        if (item.IsBasic)
        {
            foreach (string attKey in item.itemEffects.Select(x => x.Attribute.Key).Distinct())
            {
                // For attribute key hp this gives keys like
                // skillTitle_AttributeBasicTooltip_hp_Ext, falling back to the same key without
                // _Ext.
                string skillID = "AttributeBasicTooltip_" + attKey;

                // Key For extended information
                // Title..
                string title = LeanLocalization.GetTranslationText("skillTitle_" + skillID + "_Ext")
                    .Replace("\\n", "\n");
                // An empty extended translation falls back to the standard one. Literal
                // backslash-n sequences in the translations are turned into real line breaks.
                if (title == "")
                {
                    title = LeanLocalization
                        .GetTranslationText("skillTitle_" + skillID).Replace("\\n", "\n");
                }

                // Cd name..
                string cdName = LeanLocalization.GetTranslationText("skillCd_" + skillID + "_Ext")
                    .Replace("\\n", "\n");
                if (cdName == "")
                {
                    cdName = LeanLocalization
                        .GetTranslationText("skillCd_" + skillID).Replace("\\n", "\n");
                }

                string standardDesc = LeanLocalization
                    .GetTranslationText("skillDesc_" + skillID).Replace("\\n", "\n");

                string extDesc = LeanLocalization
                    .GetTranslationText("skillDesc_" + skillID + "_Ext").Replace("\\n", "\n");

                // The description prefers the extended text and always ends with the hold-shift
                // hint.
                if (extDesc == "")
                {
                    extDesc = standardDesc;
                }

                extDesc += LeanLocalization
                    .GetTranslationText("holdShiftForMoreInfoSkill");

                CreateItemSkillTooltip(
                    TooltipTextFormatting.ParseAttributeValue(title, attManager),
                    TooltipTextFormatting.ParseAttributeValue(cdName, attManager),
                    TooltipTextFormatting.ParseAttributeValue(extDesc, attManager),
                    "");
            }
        }
        else if (item.IsConsumable)
        {
            // Consumables get a fixed explanatory card instead of attribute cards.
            CreateItemSkillTooltip(
                LeanLocalization.GetTranslationText("ConsumableItemTutorialName"),
                "",
                LeanLocalization.GetTranslationText("ConsumableItemTutorial"),
                "");
        }

        //Flavor Text.
        CreateSeparationBar();
        // Flavor text goes under a separation bar as the last cell in MainProfile.
        CreateFlavorText(LeanLocalization.GetTranslationText("itemDesc_" + item.Name));
    }

    /// <summary>
    ///     Display Hero Part One
    /// </summary>
    public void PartyHeroShowTooltip(PartyHero slothero)
    {
		if (ClassicTooltips.Enabled)
		{
			return;
		}

        // Stores the slot, fills the bag from it or clears the bag when the slot is null, and
        // opens the panel. Then the hero overload does the rest.
        currentSlotHero = slothero;

        if (currentSlotHero)
        {
            heroItemBag.SetUp(currentSlotHero, true);
        }
        else
        {
            heroItemBag.Clear();
        }

        Panel.SetActive(true);

        PartyHeroShowTooltip(currentSlotHero.HeroDataL);
    }


	/// <summary>
	/// Rebuilds the tag labels for a hero. A null hero returns before clearing, so the previous
	/// tags stay.
	/// </summary>
	private void UpdateTags (HeroDataRework hero)
	{
		if (hero == null)
			return;

		// Clear previous
		foreach (var item in CreatedTags)
			Destroy(item);

		// Old tags are cleared before the component and prefab checks, so a hero without
		// TooltipTags ends up with no tags shown.
		CreatedTags.Clear();

		if (!hero.TryGetComponent<TooltipTags>(out var pack))
			return;

		if (!TagsPrefab)
			return;

		foreach (TooltipTagsAux group in pack.Tags)
		{
			foreach (string value in group.Values)
			{
				// Each value in each tag group becomes one label. Its text is looked up as Tag_
				// followed by the lowercased value.
				GameObject GO = Instantiate(TagsPrefab.gameObject, TagsParent);
				TextMeshProUGUI text = GO.GetComponentInChildren<TextMeshProUGUI>();
				CreatedTags.Add(GO);
				GO.SetActive(true);

				if (text != null)
				{
					text.text = LeanLocalization.GetTranslationText("Tag_" + value.ToLower());
				}
			}
		}
	}

    /// <summary>
    /// Display Hero Part One - Shop + Party
    /// </summary>
    public void PartyHeroShowTooltip(HeroDataRework Hero)
    {
		if (ClassicTooltips.Enabled)
		{
			return;
		}
        // Sets up the hero chrome (level bar, synergies, tabs, bag) around content already built
        // by BuildHeroContent. It creates no cells itself. In classic mode or with a null hero it
        // does nothing.
        if (Hero == null)
        {
            return;
        }

        // Enable close button.
        if (CloseButton)
        {
            CloseButton.gameObject.SetActive(true);
        }

        // While locked with a hero already shown, only the close button is updated.
        if (LockedToggle.isOn && currentHero != null) //if tooltip is locked wont change anything.
        {
            return;
        }

        // Tags, crowns and the event subscription are rebuilt only when the hero actually changes.
        // Redraws for the same hero, such as after a tab switch, skip this step.
        if (currentHero != Hero)
        {
            ResetAlerts();

            UpdateTags(Hero);
			crownList?.Setup(Hero);

            // CleanUp hides the bag and drops the old subscription before SetHero subscribes to
            // the new hero.
            CleanUp();
            SetHero(Hero);

            if (heroItemBag)
            {
                heroItemBag.gameObject.SetActive(true);
            }
        }

        // Coming from an item resets the tab index to 0 without calling ChangeTab, so the tab
        // views are not switched here.
        if (currentDisplaying == CurrentFocus.ITEM)
        {
            currentTabButton = 0;
        }

        if (canLevelUpIcon)
        {
            canLevelUpIcon.SetActive(HeroFastLevelUp.CanFastLevelUp(currentHero));
        }

        // Undoes DisableHeroBagDisplay so the bag can be seen and clicked again.
        if (heroItemBag && heroItemBag.TryGetComponent<CanvasGroup>(out CanvasGroup bagGroup))
        {
            bagGroup.alpha = 1;
            bagGroup.interactable = true;
            bagGroup.blocksRaycasts = true;
        }


        currentDisplaying = CurrentFocus.HERO;

        if (levelBarDisplay != null)
        {
            levelBarDisplay.ShowAutoLevelButton(true);
            levelBarDisplay.SetLevelPoints(Hero.Tokens);
            levelBarDisplay.SetLevelText(Hero.Level);

            // Max-level heroes get the bar's full-token state after their points and level are
            // set.
            if (Hero.IsMaxLevel())
            {
                levelBarDisplay.MaxTokens();
            }

            levelBarDisplay.gameObject.SetActive(true);
        }

        UpdateSinergiesDisplay(Hero);

        EnableTabButtons();
        UpdateScrollHotkeys();

        // With no pet card the pet tab is invalid. Stepping back lands on tab 2, which
        // EnableTabButtons has just activated, and that ChangeTab call re-enters this method on
        // tab 2, so the branch does not repeat.
        if (!hasPet && currentTabButton == 3)
        {
            GoToPreviousTab();
        }

        // The item bag is only shown on tab 0.
        heroItemBag.gameObject.SetActive(currentTabButton == 0);

        LayoutRebuilder.ForceRebuildLayoutImmediate(statusParent as RectTransform);

        // Layout is rebuilt before listeners are notified, so they see final sizes.
        OnHeroTooltipOpen?.Invoke(Hero);
    }

    /// <summary>
    /// Builds hero content column by column. Column 0 is the hero's own section, and later columns
    /// are rendered as pet cards.
    /// </summary>
    public void BuildHeroContent(HeroDataRework heroData, AttributeController att = null)
    {
        if (heroData == null) return;
        currentDisplaying = CurrentFocus.HERO;
        ResetText();

        TooltipColumnOrder order = heroData.gameObject.GetComponent<TooltipColumnOrder>();
        // After the reset, a hero with no column order, or with an empty one, leaves the panel
        // empty.
        if (order?.List is not {Count: > 0})
        {
            return;
        }

        // Attribute source priority: the preset's own override, then the column's controller, then
        // the att argument, then the hero's controller.
        AttributeController mainAttManger = att ?? heroData.GetComponent<AttributeController>();

        string variantStr = DuelProgressManager.IsGameModeDuel ? "_duel" : "";

        //first column is Hero section, and everything else its just a ability slot.
        for (int i = 0; i < order.List.Count; i++)
        {
            TooltipColumnSetup tooltipColumn = order.List[i];
            AttributeController attManager = tooltipColumn.GetComponent<AttributeController>() ?? mainAttManger;

            foreach (TooltipPreset preset in tooltipColumn.Presets)
            {
                //if is hidden, pass to the next.
                if (preset.Hidden)
                {
                    continue;
                }

                // Hidden presets are skipped before any lookup.
                AttributeController column = preset.GetAttOverride() ?? attManager;

                //makes sure the attributecontroller is initiated
                if (DuelProgressManager.IsGameModeDuel && column != null && !column.Initialized)
                {
                    // In duel mode an uninitialized controller gets its duel extras added before
                    // values are read.
                    column.GetComponent<DuelExtraAttributes>()?.ManualAdd(column);
                }

                TooltipType toolTipType = preset.Preset;
                
                // When the controller reports level 2, a locked skill is shown as an unlocked
                // skill, without the lock prefix.
                if (column != null && column.GetLevel() == 2 && toolTipType == TooltipType.skillLocked)
                {
                    toolTipType = TooltipType.skill;
                }

                // Set in editor where needed.
                switch (toolTipType)
                {
                    case TooltipType.hero:
                        // The hero preset sets the title and the flavor field, adds the
                        // description cell to MainProfile, and adds the stat cells to StatView at
                        // 1.3 scale.
                        string desc = ColorManager.Instance.ReplaceColorTags(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("heroDescNew_" + heroData.Name, variantStr), column));
                        UpdateTitle(LeanLocalization.GetTranslationText("heroName_" + heroData.Name, variantStr));
                        UpdateFlavorText(LeanLocalization.GetTranslationText("heroFlavor_" + heroData.Name, variantStr));
                        CreateTextCell(desc);
                        CreateAttributeStats(column, false);
                        break;

                    case TooltipType.skillLocked:
                    case TooltipType.skill:
                        TooltipPresetSkill presetSkill = (TooltipPresetSkill)preset;
                        // Locked skills get a lock sprite and the translated "lvl3" prefix before
                        // the title. The explicit cast requires skill presets to be
                        // TooltipPresetSkill.
                        string skillLocked = $"{(toolTipType == TooltipType.skillLocked ? "<sprite=10> " + LeanLocalization.GetTranslationText("lvl3") + " - " : "")}{TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + presetSkill.Title, variantStr), column)}";
                        string skillCd = TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + presetSkill.Title, variantStr), column);
                        string skillDesc = TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + presetSkill.Title, variantStr), column);

                        // The same skill preset goes to the Skills view in column 0 and to the
                        // Pets view in later columns. CreatePetTooltip also reveals the pet tab.
                        if(i == 0)
                        {
                            //if first row its an skill.
                            CreateSkillTooltip(skillLocked, skillCd, skillDesc, "");
                        }
                        else
                        {
                            //otherwise render a pet.
                            CreatePetTooltip(skillLocked, skillCd, skillDesc, "");
                        }
                        break;
                    case TooltipType.pet:
                        TooltipPresetPet presetPet = (TooltipPresetPet)preset;
                        // Pet presets add a pet card and then the pet's own stats in the Pets
                        // view.
                        CreatePetTooltip(
                            TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + presetPet.PetName, variantStr), column),
                            TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + presetPet.PetName, variantStr), column),
                            TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + presetPet.PetName, variantStr), column),
                            "");
                        CreateAttributeStats(column, true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Set a new hero to be displayed in the tooltip.
    /// </summary>
    /// <param name="newHero"></param>
    private void SetHero(HeroDataRework newHero)
    {
        // Moves the OnItemChange subscription from the old hero to the new one, so at most one
        // hero is subscribed at a time. Passing null just unsubscribes.
        if (currentHero)
        {
            currentHero.OnItemChange -= OnItemChange;
        }

        currentHero = newHero;
        if (currentHero)
        {
            currentHero.OnItemChange += OnItemChange;
        }
    }

    private void OnItemChange(ItemData data1, ItemData data2)
    {
        // Item changes rebuild the display only while the panel is visible.
        if (!Panel.activeInHierarchy) return;
        ShowPartyHero(currentSlotHero);
    }

    /// <summary>
    /// Update Hero Synergy icons and text
    /// </summary>
    public void UpdateSinergiesDisplay(HeroDataRework Hero)
    {
        // Without synergy icons nothing happens. A null hero or the hero with ID king hides the
        // row containing the first icon.
        if (SynergyIcons.Count <= 0)
        {
            return;
        }

        if (Hero == null || Hero.ID == "king")
        {
            //avoid Kings visual.
            if (SynergyIcons[0] != null && SynergyIcons[0].gameObject != null)
            {
                SynergyIcons[0].gameObject.transform.parent.gameObject.SetActive(false);
            }

            return;
        }

        SynergyIcons[0].gameObject.transform.parent.gameObject.SetActive(true);

        // Fills as many entries as the hero's synergies, icons and texts all allow. For example,
        // with three synergies and two icons, only two are filled. Null slots are skipped.
        for (int i = 0; i < Hero.HeroSynergies.Count && (i < SynergyIcons.Count && i < SynergyText.Count); i++)
        {
            if (SynergyIcons[i] == null || SynergyText[i] == null)
            {
                continue;
            }

            SynergyData synergyData = Hero.HeroSynergies[i];

            SynergyIcons[i].sprite = synergyData.Sprite;
            SynergyText[i].text = synergyData.GetTranslatedName();
            SynergyIcons[i].color = synergyData.Color;
            SynergyText[i].color = synergyData.Color;

            if (SynergyIcons[i].gameObject != null)
            {
                SynergyIcons[i].gameObject.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shop heroes show without a slot, level bar or item bag. Alerts, tags, the crown list and the
    /// close button are updated before the lock check, so they change even while locked.
    /// </summary>
    public void ShopHeroShowTooltip(HeroDataRework Hero)
    {
		if (ClassicTooltips.Enabled)
		{
			return;
		}

        ResetAlerts();

        UpdateTags(Hero);
        currentSlotHero = null;
		crownList?.Setup(Hero);

        CloseButton.gameObject.SetActive(true);

        if (LockedToggle.isOn && currentHero != null)
        {
            return;
        }

        CleanUp();
        SetHero(Hero);

        // Switching from an item resets to tab 0 while focus is still ITEM, so this ChangeTab does
        // not re-enter the shop display.
        if (currentDisplaying == CurrentFocus.ITEM)
        {
            currentTabButton = 0;
            ChangeTab(currentTabButton);
        }

        // The level bar is reset to level 1 with no points and hidden, because shop heroes cannot
        // be levelled here.
        levelBarDisplay.SetLevelPoints(0);
        levelBarDisplay.ShowAutoLevelButton(false);
        levelBarDisplay.SetLevelText(1);
        levelBarDisplay.gameObject.SetActive(false);

        DisableHeroBagDisplay();

        UpdateSinergiesDisplay(Hero);

        currentDisplaying = CurrentFocus.SHOP_HERO;

        EnableTabButtons();

        if (currentBagShownSide != null)
        {
            currentBagShownSide.ShowItens(false);
        }

        // Same pet-tab fallback as the party path.
        if (!hasPet && currentTabButton == 3)
        {
            GoToPreviousTab();
        }

        Bag.SetActive(false);

        Panel.SetActive(true);
        UpdateScrollHotkeys();
    }

    public void UpdateCurrentDisplay(CurrentFocus Focus)
    {
        currentDisplaying = Focus;
    }

    public void SynergyTooltipDisplay(bool setValue = true)
    {
        IsSynergy = setValue;
    }

    /// <summary>
    /// Opens item mode (clearing any hero), lets TooltipManager fill the synergy content, then
    /// switches to tab 1. Because focus is ITEM at that point, the switch does not redraw a hero.
    /// </summary>
    public void SetUpSynergy(SynergyData synergy, int amount)
    {
		if (ClassicTooltips.Enabled)
		{
			Classic()?.SetUpSynergy(synergy, amount);
			return;
		}
        ResetText();
        OpenSideToolTipItem();
        SynergyTooltipDisplay(true);

        TooltipManager.Instance.SetUpSynergy(synergy, amount);

        ChangeTab(1);
    }

    public void SetUpToken(SynergyData synergyData, int count = 0)
    {
		if (ClassicTooltips.Enabled)
		{
			Classic()?.SetUpTokenRework(synergyData, count);
			return;
		}
        ResetText();
        OpenSideToolTipItem();
        SynergyTooltipDisplay(true);

        // The title is the synergy's name in its own color, with two fixed text lines below it
        // split by a bar.
        UpdateTitle(new ColoredText(synergyData.GetTranslatedName(), synergyData.Color));

        string firstLine = LeanLocalization.GetTranslationText("tokensfasttooltip1");
        CreateTextCell(firstLine);

        CreateSeparationBar();

        string secondLine = LeanLocalization.GetTranslationText("tokensfasttooltip3");
        CreateTextCell(secondLine);
    }

    /// <summary>
    /// Only indices 1 to 3 are valid. Any other value throws before any display work, in either
    /// mode.
    /// </summary>
    public void SetUpBiomancerMutation(int mutationIndex)
    {
        string key = mutationIndex switch
        {
            1 => "BiomancerMutationPoison",
            2 => "BiomancerMutationMother",
            3 => "BiomancerMutationFrog",
            _ => throw new ArgumentOutOfRangeException(nameof(mutationIndex))
        };
		if (ClassicTooltips.Enabled)
		{
			Classic()?.SetUp(LeanLocalization.GetTranslationText("skillTitle_" + key), "",
				LeanLocalization.GetTranslationText("skillDesc_" + key), "", 0);
			return;
		}
        ResetText();
        OpenSideToolTipItem();
        SynergyTooltipDisplay(true);
        
        UpdateTitle(ReplaceColors(LeanLocalization.GetTranslationText("skillTitle_" + key)));
        CreateTextCell(LeanLocalization.GetTranslationText("skillDesc_" + key));
    }

    /// <summary>
    /// Hides the bag through its CanvasGroup (invisible, not interactable, not blocking raycasts)
    /// without changing its active state. It does nothing if there is no group.
    /// </summary>
    private void DisableHeroBagDisplay()
    {
        if (!heroItemBag || !heroItemBag.TryGetComponent<CanvasGroup>(out CanvasGroup bagGroup))
        {
            return;
        }

        bagGroup.alpha = 0;
        bagGroup.interactable = false;
        bagGroup.blocksRaycasts = false;
    }

    public bool IsSynergyDisplaying()
    {
        return IsSynergy;
    }


    /// <summary>
    /// Switches the panel into item mode: no hero, bag hidden, tab 0, and only the last tab button
    /// left as it was. In classic mode it does nothing. Under the lock it updates alerts and the
    /// close button only.
    /// </summary>
    public void OpenSideToolTipItem()
    {
		if (ClassicTooltips.Enabled)
		{
			return;
		}

        ResetAlerts();

        CloseButton.gameObject.SetActive(true);

        if (LockedToggle.isOn)
        {
            return;
        }

        // Clears the hero, which also drops its item-change subscription.
        SetHero(null);
        heroItemBag.gameObject.SetActive(false);
        currentDisplaying = CurrentFocus.ITEM;
        UpdateSinergiesDisplay(null);

        DisableHeroBagDisplay();

        // Focus is already ITEM, so ChangeTab(0) only switches views without a hero redraw.
        currentTabButton = 0;
        ChangeTab(0);
        Bag.gameObject.SetActive(false);
        levelBarDisplay.gameObject.SetActive(false);

        if (currentBagShownSide != null)
        {
            currentBagShownSide.ShowItens(false);
        }

        DisableTabButtons();

        Panel.SetActive(true);

        if (!heroItemBag.GetComponent<CanvasGroup>())
        {
            heroItemBag.gameObject.AddComponent<CanvasGroup>();
        }

        // DisableHeroBagDisplay above does nothing if the bag had no CanvasGroup. The group is
        // added just before this, and BagUpdate applies the hide again at the end of the frame,
        // after the group exists.
        StartCoroutine(BagUpdate());
        UpdateScrollHotkeys();
    }

    /// <summary>
    /// Hides every tab button except the last, plus the hotkey hint. With four buttons, indices 0
    /// to 2 are hidden and the pet button keeps its state.
    /// </summary>
    public void DisableTabButtons()
    {
        for (int i = 0; i < TabButtons.Count - 1; i++)
        {
            TabButtons[i].gameObject.SetActive(false);
        }

        hotkeyIndicator.SetActive(false);
    }

    /// <summary>
    /// Shows every tab button except the last. The pet button stays under the control of
    /// CreatePetTooltip and ResetText.
    /// </summary>
    private void EnableTabButtons()
    {
        for (int i = 0; i < TabButtons.Count - 1; i++)
        {
            TabButtons[i].gameObject.SetActive(true);
        }

        hotkeyIndicator.SetActive(true);
    }

    /// <summary>
    /// Opens the Dreek score view on tab 2 with no hero, bag or level bar. It neither checks the
    /// lock nor resets alerts.
    /// </summary>
    public void OpenSideToolDreekScore()
    {
		if (ClassicTooltips.Enabled)
		{
			return;
		}

        CloseButton.gameObject.SetActive(true);

        heroItemBag.gameObject.SetActive(false);
        SetHero(null);
        currentDisplaying = CurrentFocus.DESCRIPTION;
        // ChangeTab(2) overwrites this index straight away. With focus DESCRIPTION, the switch
        // does not redraw.
        currentTabButton = 0;
        ChangeTab(2);
        Bag.gameObject.SetActive(false);
        DisableHeroBagDisplay();
        levelBarDisplay.gameObject.SetActive(false);

        if (currentBagShownSide != null)
        {
            currentBagShownSide.ShowItens(false);
        }

        DisableTabButtons();

        Panel.SetActive(true);

        // Clears TooltipManager's Dreek context flag once the score view is open.
        TooltipManager.Instance.DreekTooltipContext = false;
        UpdateScrollHotkeys();
    }

    /// <summary>
    /// Deity mode is like item mode but shows tab 1, hides the close button and ignores the lock.
    /// </summary>
    public void OpenSideToolTipDeity()
    {
		if (ClassicTooltips.Enabled)
		{
			return;
		}

        heroItemBag.gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(false);

        SetHero(null);

        currentDisplaying = CurrentFocus.DESCRIPTION;
        DisableHeroBagDisplay();
        UpdateSinergiesDisplay(null);
        currentTabButton = 0;
        ChangeTab(1);
        Bag.SetActive(false);
        levelBarDisplay.gameObject.SetActive(false);

        if (currentBagShownSide != null)
        {
            currentBagShownSide.ShowItens(false);
        }

        DisableTabButtons();

        Panel.SetActive(true);

        UpdateScrollHotkeys();
    }

    /// <summary>
    /// Repeats the bag hide one frame later, for the case where the CanvasGroup was only just
    /// added.
    /// </summary>
    private IEnumerator BagUpdate()
    {
        yield return new WaitForEndOfFrame();
        DisableHeroBagDisplay();
    }

    /// <summary>
    /// Hides the bag and drops the current hero together. It is used before setting a new hero.
    /// </summary>
    private void CleanUp()
    {
        DisableHeroBagDisplay(); //disables hero display.
        SetHero(null);
    }

    /// <summary>
    /// Clears every text field, the crown list, the pet tab and all generated cells. It does
    /// nothing while locked, so locked content survives the next Show call.
    /// </summary>
    public void ResetText()
    {
        if (LockedToggle.isOn)
        {
            return;
        }

        title.text = string.Empty;
        sinergy.text = string.Empty;
        description.text = string.Empty;
        smalText.text = string.Empty;
        HpText.text = string.Empty;
        DefenseText.text = string.Empty;
        crownList?.Reset();

        //turn display off after reset.
        if (TabButtons[3])
        {
            // The pet tab is hidden and hasPet is cleared here. CreatePetTooltip turns both back
            // on if the new content has a pet.
            TabButtons[3].gameObject.SetActive(false);
        }

        hasPet = false;

        // Generated cells are destroyed before the list is cleared, so no object stays referenced
        // after the reset.
        foreach (GameObject status in statusList)
        {
            Destroy(status);
        }
        crownList?.Reset();

        statusList.Clear();

        LayoutRebuilder.ForceRebuildLayoutImmediate(statusParent as RectTransform);
    }

    /// <summary>
    /// anchors mainscroll content in the top.
    /// </summary>
    public void AnchorMainScrollRect()
    {
        // Nothing is anchored when crownpendiumRect is set. Otherwise MainProfile is pinned to a
        // fixed position and size whenever tabs change.
        if (crownpendiumRect)
        {
            return;
        }

        if (FixedMainScrollTransform)
        {
            RectTransform rect = MainProfile.gameObject.GetComponent<RectTransform>();
            rect.anchoredPosition3D = new Vector3(4.2f, 200.1f, 0f);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 173.17f);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 238.56f);
        }
    }

    /// <summary>
    /// Switches focus to SHOP_HERO without redrawing anything.
    /// </summary>
    public void ChangeCurrentFocus()
    {
        currentDisplaying = CurrentFocus.SHOP_HERO;
    }

    public void CreateFlavorText(string value)
    {
        CreateTextCell(value);
    }

    /// <summary>
    /// Cell kinds for CreateTextCell. Only DREEKSKILL, DEFAULTTYPE, ATRIBUTES, SYNERGIES, SKILL and
    /// PETS pick a parent view, and only outside item mode.
    /// </summary>
    public enum SideToolTipType
    {
        DEFAULTTYPE,
        ATRIBUTES,
        SKILL,
        SYNERGIES,
        DONTSHOW,
        PETS,
        SHRINE,
        DREEKSKILL,
        ITEMSKILL
    }

    /// <summary>
    /// Create new text cell on the tooltip. Use the correct  Sidetoltiptype
    /// </summary>
    /// <param name="value"></param>
    /// <param name="type"></param>
    public void CreateTextCell(string value, SideToolTipType type = SideToolTipType.DEFAULTTYPE)
    {
        // Writes to the manager returned by Instance. It does nothing when there is none, when its
        // prefab is missing or while it is locked.
        if (Instance == null || Instance.statusPrefab == null || Instance.LockedToggle.isOn)
        {
            return;
        }

        // Blank and whitespace-only texts create no cell. That lets callers pass translations that
        // may be empty.
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        GameObject GO = Instantiate(Instance.statusPrefab.gameObject);
        // Named color tags are converted to hex, then every ".." is removed. For example, "Deals
        // 5.. damage" becomes "Deals 5 damage".
        string textWithColor = ReplaceColors(value).Replace("..", "");
        GO.GetComponent<TMP_Text>().text = textWithColor;

        // Outside item mode the type picks the view: ATRIBUTES and SYNERGIES go to StatView, SKILL
        // and DREEKSKILL to Skills, PETS to Pets, and DEFAULTTYPE to MainProfile.
        if (Instance.currentDisplaying != CurrentFocus.ITEM)
        {
            switch (type)
            {
                case SideToolTipType.DREEKSKILL:
                    GO.transform.SetParent(Instance.Skills.content.transform);
                    break;
                case SideToolTipType.DEFAULTTYPE:
                    GO.transform.SetParent(Instance.MainProfile.content.transform);
                    break;
                case SideToolTipType.ATRIBUTES:
                case SideToolTipType.SYNERGIES:
                    GO.transform.SetParent(Instance.StatView.content.transform);
                    break;
                case SideToolTipType.SKILL:
                    GO.transform.SetParent(Instance.Skills.content.transform);
                    break;
                case SideToolTipType.PETS:
                    GO.transform.SetParent(Instance.Pets.content.transform);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // In item mode every cell goes to MainProfile.
            GO.transform.SetParent(Instance.MainProfile.content.transform);
        }

        // Attribute cells are enlarged to 1.3 only in the StatView case. Everything else is scale
        // 1.
        GO.transform.localScale = type == SideToolTipType.ATRIBUTES && Instance.currentDisplaying != CurrentFocus.ITEM ? new Vector3(1.3f, 1.3f, 1.3f) : Vector3.one;
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);

        LayoutRebuilder.ForceRebuildLayoutImmediate(statusParent as RectTransform);
    }

    /// <summary>
    /// Create skill tootip
    /// </summary>
    public void CreateSkillTooltip(string _title, string _synergy, string _description, string _small)
    {
        // Builds a TooltipCell card from SkillPreset in the Skills view and tracks it for
        // ResetText. ForceUpdateCanvases updates layout in the same frame.
        if (!Skills)
        {
            return;
        }

        GameObject GO = Instantiate(Instance.SkillPreset.gameObject);
        GO.GetComponent<TooltipCell>().ChangeVisualText(_title, _synergy, _description, _small);
        GO.transform.SetParent(Instance.Skills.content.transform);
        GO.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Create skill tootip
    /// </summary>
    public void CreateItemSkillTooltip(string _title, string _synergy, string _description, string _small)
    {
        // Same card, but placed in MainProfile, which is where item content lives.
        if (!MainProfile)
        {
            return;
        }

        GameObject GO = Instantiate(Instance.SkillPreset.gameObject);
        GO.GetComponent<TooltipCell>().ChangeVisualText(_title, _synergy, _description, _small);
        GO.transform.SetParent(Instance.MainProfile.content.transform);
        GO.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Create Sinergie Skill tootip
    /// </summary>
    public void CreateSinergySkillTooltip(string _title, string _synergy, string _description, string _small)
    {
        // Same card in the Skills view. It checks both the active instance's Skills view and this
        // one's.
        if (!Instance || !Instance.Skills)
        {
            return;
        }

        if (!Skills)
        {
            return;
        }

        GameObject GO = Instantiate(Instance.SkillPreset.gameObject);
        GO.GetComponent<TooltipCell>().ChangeVisualText(_title, _synergy, _description, _small);
        GO.transform.SetParent(Instance.Skills.content.transform);
        GO.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
        Canvas.ForceUpdateCanvases();
    }
    /// <summary>
    /// Create Dreek skill tootip
    /// </summary>
    public void CreateDeitySkillTooltip(string _title, string _synergy, string _description, string _small)
    {
        // Same card in the Skills view, used for deity skills.
        if (!Skills)
        {
            return;
        }

        GameObject GO = Instantiate(Instance.SkillPreset.gameObject);
        GO.GetComponent<TooltipCell>().ChangeVisualText(_title, _synergy, _description, _small);
        GO.transform.SetParent(Instance.Skills.content.transform);
        GO.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Writes the four parts as separate Skills-view text cells. Empty parts are skipped by
    /// CreateTextCell.
    /// </summary>
    public void CreateDeityDesc(string _title, string _synergy, string _description, string _small)
    {
        CreateTextCell(_title, SideToolTipType.DREEKSKILL);
        CreateTextCell(_synergy, SideToolTipType.DREEKSKILL);
        CreateTextCell(_description, SideToolTipType.DREEKSKILL);
        CreateTextCell(_small, SideToolTipType.DREEKSKILL);
    }


    //Pets tooltip    /////////////////////////////////////
    public void CreatePetTooltip(string _title, string _synergy, string _description, string _small)
    {
        // Builds a card in the Pets view and reveals the pet tab. hasPet then stops hero displays
        // from falling back off tab 3.
        GameObject GO = Instantiate(Instance.SkillPreset.gameObject);
        GO.GetComponent<TooltipCell>().ChangeVisualText(_title, _synergy, _description, _small);
        GO.transform.SetParent(Instance.Pets.content.transform);
        GO.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
        Canvas.ForceUpdateCanvases();

        TabButtons[3].gameObject.SetActive(true);
        hasPet = true;
    }

    /// <summary>
    /// Adds one colored stat cell per attribute that has an icon and a non-zero value. Pet stats go
    /// to the Pets view and hero stats to StatView.
    /// </summary>
    private void CreateAttributeStats(AttributeController att, bool isPet)
    {
        if (att == null) return;

        //prints one statistic
        Dictionary<string, AttributeValue> attributeValues = new(att.GetAttributeValues());

        // The dictionary is a copy, so the additions here never touch the controller. An
        // uninitialized controller has its starting values added. Dictionary.Add throws if a
        // starting key is already present.
        if (!att.Initialized)
        {
            foreach (AttKeyValue keyValue in att.GetStartingKeyValues())
            {
                attributeValues.Add(keyValue.Key, keyValue.Value);
            }


            // In duel mode an uninitialized hero shows hp scaled by 1.5 with Mult set to 0. For
            // example, a starting hp Value of 20 is shown as 30.
            if (DuelProgressManager.IsGameModeDuel && !isPet && attributeValues.TryGetValue("hp", out AttributeValue hp))
            {
                attributeValues["hp"] = new AttributeValue(hp.Value * 1.5f, 0);
            }
        }
        
        SideToolTipType type = isPet ? SideToolTipType.PETS : SideToolTipType.ATRIBUTES;   
        
        foreach (KeyValuePair<string, AttributeValue> pair in attributeValues)
        {
            string icon = StatIconRegistry.GetStatIcon(pair.Key);
            if (icon == string.Empty)
            {
                continue;
            }

            // Attributes with both Flat and Mult at zero are skipped.
            if (pair.Value.Flat == 0 && pair.Value.Mult == 0)
            {
                continue;
            }

            string text;
            if (pair.Value.Flat != 0)
            {
                // When Flat is non-zero the combined Value is shown, floored to one decimal. For
                // example, 12.37 becomes 12.3. Hp is shown as at least 5.
                float val = pair.Value.Value;
                if (pair.Key == "hp")
                {
                    val = Mathf.Max(val, 5f);
                }
                text = $"{icon}<color={ColorManager.Instance.GetKeyHex(pair.Key)}>{(Mathf.Floor(val * 10f) / 10f).ToString()}</color>";
            }
            else
            {
                // Multiplier-only ad and ap are not shown. Other multiplier-only stats are floored
                // to a whole percent, so 15.8 becomes "15%".
                if(pair.Key is "ad" or "ap")
                    continue;
                
                text = $"{icon}<color={ColorManager.Instance.GetKeyHex(pair.Key)}>{(Mathf.Floor(pair.Value.Mult)).ToString()}%</color>";
            }

            CreateTextCell(text, type);
        }
    }


    /// <summary>
    /// Adds a tracked bar at the end of MainProfile. It does nothing if no bar template is set.
    /// </summary>
    public void CreateSeparationBar()
    {
        if (Instance.SeparationBar == null)
        {
            return;
        }

        GameObject GO = Instantiate(Instance.SeparationBar.gameObject);
        GO.transform.SetParent(Instance.MainProfile.content.transform);
        GO.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
    }

    /// <summary>
    /// Same as above, but placed at the end of the given scroll view.
    /// </summary>
    public void CreateSeparationBar(ScrollRect target)
    {
        if (Instance.SeparationBar == null)
        {
            return;
        }

        GameObject GO = Instantiate(Instance.SeparationBar.gameObject);
        GO.transform.SetParent(target.content.transform);
        GO.transform.localScale = new Vector3(1f, 1f, 1f);
        GO.gameObject.SetActive(true);
        Instance.statusList.Add(GO);
    }

    /// <summary>
    /// Sets the title on the active instance. It does nothing when there is none or it has no title
    /// field.
    /// </summary>
    public void UpdateTitle(string value)
    {
        if (Instance != null && Instance.title)
        {
            Instance.title.text = value;
        }
    }

    /// <summary>
    /// Replaces all <Color> tags for a default color
    /// </summary>
    public static string ReplaceColors(string input)
    {
        // Define the regex pattern to match color tags
        string pattern = @"<color=(\w+)>";

        // Create a regex object
        Regex regex = new Regex(pattern);

        // Define a MatchEvaluator method to replace the color tags
        string Evaluator(Match match)
        {
            // Extract the color name from the match
            string colorName = match.Groups[1].Value;

            // Map the color name to its key color
            string defaultColor = ColorUtility.ToHtmlStringRGB(ColorManager.Instance.GetKeyColor(colorName));

            // Return the modified color tag with the default color
            return $"<color=#{defaultColor}>";
        }

        // Use the regex object to perform the replacement
        string resultString = regex.Replace(input, Evaluator);

        // The pattern only matches word characters after "=", so a tag already in hex form, such
        // as <color=#FF8800>, is left alone. Each named tag, such as <color=hp>, is rewritten to
        // the hex of ColorManager's key color for that name.
        return resultString;
    }

    /// <summary>
    /// Pulses a target up to scaleMultiplier times its current scale over duration seconds and back
    /// over the same time. With 1.4 and 0.1, it grows to 140% in about 0.1s and returns in another
    /// 0.1s.
    /// </summary>
    private IEnumerator ScaleUpDownRoutine(GameObject target, float scaleMultiplier, float duration)
    {
        if (target == null)
        {
            yield break;
        }

        // The starting scale is captured here, and the last line snaps back to it. That removes
        // any leftover offset from the frame-based Lerp steps.
        Vector3 originalScale = target.transform.localScale;
        Vector3 targetScale = originalScale * scaleMultiplier;

        //first part of animation.

        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            target.transform.localScale = Vector3.Lerp(originalScale, targetScale, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        //second part of animation
        target.transform.localScale = targetScale;

        // The scale is snapped to the peak first, so the way down starts exactly at targetScale.
        elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            target.transform.localScale = Vector3.Lerp(targetScale, originalScale, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        target.transform.localScale = originalScale;
    }

    /// <summary>
    /// Tells every alert icon to remove its alert. Hero changes and item mode call this so stale
    /// alerts do not carry over.
    /// </summary>
    public void ResetAlerts()
    {
        foreach (AlertIconEntity alertIconEntity in NotificationAlerts)
        {
            alertIconEntity.AlertRemover();
        }
    }

    /// <summary>
    /// The hotkey applies only while a party slot hero is shown and can fast level up. The selected
    /// object is not consulted.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject)
    {
        if (currentHero != null && currentSlotHero != null && HeroFastLevelUp.CanFastLevelUp(currentHero))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The hotkey is bound to the shop Bag action.
    /// </summary>
    public InputAction GetHotkeyAction()
    {
        return InputManager.PlayerControls.ShopActions.Bag;
    }

	#endregion
}
