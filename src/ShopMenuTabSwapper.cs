/*
 * Runs the shop menu's tab strip as a singleton. Each tab type maps to a strip button, a close
 * button, a screen and an enabled flag. Opening a tab hides the strip and shows that tab's screen,
 * and closing reverses it. When a ClassicSwapSlot instance exists, tab types it handles are
 * forwarded to it instead. previousOpened records the current tab and also acts as a lock: while
 * it is Terms, most switches and closes are ignored until ReleaseTermsLock. Helper components
 * enable the Shrines tab from the Mythic synergy count and open or close a tab, falling back to a
 * plain screen when no swapper exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Synergies;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopMenuTabSwapper : SerializedMonoBehaviour
{
    [SerializeField] GameObject tabMenu;
    /// <summary>
    /// The order in which this dictionary enumerates decides which hotkey number each enabled tab
    /// gets and which tab a hotkey selects.
    /// </summary>
    [SerializeField] Dictionary<ShopMenuTabSwapperType, ShopMenuTabSwapperAux> buttonRelations = new();
    /// <summary>
    /// Filled once in Awake from each button's children, so an entry is null when a button has no
    /// HotkeyIndicator.
    /// </summary>
    Dictionary<ShopMenuTabSwapperType, HotkeyIndicator> hotkeyIndicators = new();

    public static ShopMenuTabSwapper Instance;
    public static Action OnTabsChanged;

    /// <summary>
    /// Starts as Shop, since 0 is the enum default, until Start's CloseAll sets it to None.
    /// </summary>
    ShopMenuTabSwapperType previousOpened;

    void Awake()
    {
        Instance = this;

        foreach (var buttonRelation in buttonRelations)
        {
            // Every entry needs ButtonRef assigned, or this lookup throws.
            hotkeyIndicators.Add(buttonRelation.Key, buttonRelation.Value.ButtonRef.GetComponentInChildren<HotkeyIndicator>());
        }

        // Numbers the hotkeys before any tab is toggled.
        UpdatehotkeyIndicators();
    }

    void OnEnable()
    {
        InputManager.PlayerControls.ShopActions.TabQuickSelectPC.performed += HotkeyProccessPC;
    }

    void OnDisable()
    {
        InputManager.PlayerControls.ShopActions.TabQuickSelectPC.performed -= HotkeyProccessPC;
    }

    void Start()
    {
        // Shows the strip, hides every screen and clears previousOpened before the mode checks
        // pick a tab to open.
        CloseAll();

        if (WickedSaveManager.CurrentGameMode == "JKJK")
        {
            // In this mode the Shop button is hidden and disabled, and no tab opens.
            SetButtonEnabled(ShopMenuTabSwapperType.Shop, false);
            return;
        }

        if (WickedSaveManager.CurrentGameMode == "Duel")
        {
            if (!DuelServerComs.TermSigned && buttonRelations.ContainsKey(ShopMenuTabSwapperType.Terms))
            {
                // Opening Terms engages the lock, so later switches are ignored until
                // ReleaseTermsLock.
                OpenTab(ShopMenuTabSwapperType.Terms);
                return;
            }

            OpenTab(ShopMenuTabSwapperType.Shop);
            return;
        }

        if (WickedSaveManager.CurrentGameMode == "Tutorial" && MapGlobalInfo.IsLayer0())
        {
            // The strip stays showing and no tab opens.
            return;
        }

        if (!MapGlobalInfo.IsFirstLayerOfAct2() && !MapGlobalInfo.LastNodeBeforeBoss())
        {
            OpenTab(ShopMenuTabSwapperType.Shop);
        }
    }

    static bool RoutesToSlot(ShopMenuTabSwapperType type)
    {
        // Both must hold, so slot routing applies only while a slot instance exists.
        return ClassicSwapSlot.Instance && ClassicSwapSlot.Handles(type);
    }

    public static bool IsOpenOrNoTabs(ShopMenuTabSwapperType type)
    {
        // True when no swapper exists, so callers treat a scene without tabs as if the tab were
        // open.
        return !Instance || Instance.IsTabOpen(type);
    }

    /// <summary>
    /// Static entry point so call sites don't need to hold a reference to this
    /// singleton.
    /// </summary>
    public static void SwapIfTabs(ShopMenuTabSwapperType type)
    {
        if (Instance)
        {
            Instance.SwapTab(type);
        }
    }

    /// <summary>Enable (not open) counterpart of <see cref="SwapIfTabs"/>.</summary>
    public static void SetEnabledIfTabs(ShopMenuTabSwapperType type, bool enable)
    {
        if (Instance)
        {
            Instance.SetButtonEnabled(type, enable);
        }
    }

    /// <summary>Direct screen lookup by tab.</summary>
    public GameObject GetScreen(ShopMenuTabSwapperType type)
    {
        return buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux) ? aux.ScreenRef : null;
    }

    /// <summary>
    /// The tab strip button for a type. Null only if the type has no entry;
    /// the button itself may be inactive.
    /// </summary>
    public Button GetTabButton(ShopMenuTabSwapperType type)
    {
        return buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux) ? aux.ButtonRef : null;
    }

    public bool IsTabShown(ShopMenuTabSwapperType type)
    {
        // activeSelf reads the button's own flag and ignores inactive parents.
        return buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux)
               && aux.ButtonRef && aux.ButtonRef.gameObject.activeSelf;
    }

    public bool IsTabOpen(ShopMenuTabSwapperType type)
    {
        if (RoutesToSlot(type))
        {
            return ClassicSwapSlot.Instance.IsOpen(type);
        }

        // A tab counts as open while its close button is active in the hierarchy and enabled.
        return buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux)
               && aux.CloseButtonRef && aux.CloseButtonRef.isActiveAndEnabled;
    }

    public bool IsTabEnabled(ShopMenuTabSwapperType type)
    {
        // False for a type with no entry. The flag is kept in step with the button by
        // SetButtonEnabled.
        return buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux) && aux.Enabled;
    }

    public bool IsTabCurrent(ShopMenuTabSwapperType type)
    {
        // IsTabCurrent(None) is true when nothing is open.
        return previousOpened == type;
    }

    bool IsTermsLocked => previousOpened == ShopMenuTabSwapperType.Terms;

    /// <summary>Releases the Terms lock: allows tab switches again and refreshes the strip.</summary>
    public void ReleaseTermsLock()
    {
        if (!IsTermsLocked)
        {
            return;
        }

        // Only the marker is cleared. The Terms screen and the hidden strip stay as they are until
        // a close or swap.
        previousOpened = ShopMenuTabSwapperType.None;
        NotifyTabsChanged();
    }

    public void SwapTab(ShopMenuTabSwapperType type)
    {
        if (IsTermsLocked)
        {
            return;
        }

        if (RoutesToSlot(type))
        {
            ClassicSwapSlot.Instance.Open(type);
            return;
        }

        // Does not check Enabled or whether the tab is current. Swapping to the current tab closes
        // it and opens it again, which replays its animation.
        CloseTab(previousOpened);
        OpenTab(type);
    }

    public void QuickSwapTab(int type)
    {
        // The int is cast without checks. For example, 42 matches no entry, so IsTabEnabled
        // returns false and nothing happens.
        QuickSwapTab((ShopMenuTabSwapperType) type);
    }

    public void QuickSwapTab(ShopMenuTabSwapperType type)
    {
        if (IsTermsLocked)
        {
            return;
        }

        if (RoutesToSlot(type))
        {
            ClassicSwapSlot.Instance.Open(type);
            return;
        }

        // Disabled tabs and the tab already current are ignored, so clicking the current tab does
        // not reopen it.
        if (!IsTabEnabled(type) || IsTabCurrent(type))
        {
            return;
        }

        // Hides every non-slot screen, not only the previous one.
        CloseAll();
        OpenTab(type);
    }

    public void OpenTab(ShopMenuTabSwapperType type)
    {
        // Terms itself may still be reopened while locked.
        if (IsTermsLocked && type != ShopMenuTabSwapperType.Terms)
        {
            return;
        }

        if (RoutesToSlot(type))
        {
            ClassicSwapSlot.Instance.Open(type);
            return;
        }

        // Set before the lookup, so a type with no entry still becomes current. Setting Terms here
        // is what engages the lock.
        previousOpened = type;

        if (buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux))
        {
            // The strip stays hidden while a screen is shown, and CanCloseAll reads that state.
            tabMenu.SetActive(false);
            aux.ScreenRef.SetActive(true);
            if (aux.ScreenRef.TryGetComponent<Animator>(out var animator))
            {
                animator.Play("ShopPanelAnimation");
            }
        }

        NotifyTabsChanged();
    }

    public void CloseTab(ShopMenuTabSwapperType type)
    {
        if (RoutesToSlot(type)) // slot tabs close via the Open swap
        {
            return;
        }

        if (!buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux))
        {
            return;
        }

        aux.ScreenRef?.SetActive(false);
        // The strip is re-shown even when the closed type was not the current tab.
        tabMenu.SetActive(true);
        // Closing the Terms screen keeps the lock, because previousOpened stays Terms.
        if (previousOpened == type && !IsTermsLocked)
        {
            previousOpened = ShopMenuTabSwapperType.None;
        }
        NotifyTabsChanged();
    }

    public void CloseAll()
    {
        // While locked, nothing is hidden and the marker is kept.
        if (IsTermsLocked)
        {
            return;
        }

        foreach (var pair in buttonRelations)
        {
            var type = pair.Key;
            var aux = pair.Value;
            // Slot-routed screens are left as they are. Every other entry must have ScreenRef
            // assigned.
            if (!RoutesToSlot(type))
            {
                aux.ScreenRef.SetActive(false);
            }
        }

        tabMenu.SetActive(true);
        previousOpened = ShopMenuTabSwapperType.None;
        NotifyTabsChanged();
    }

    public bool CanCloseAll()
    {
        // True while a tab screen hides the strip. It is also true if a parent of the strip is
        // inactive.
        return !tabMenu.activeInHierarchy;
    }

    [Serializable]
    struct ShopMenuTabSwapperAux
    {
        public Button ButtonRef;
        public Button CloseButtonRef;
        public GameObject ScreenRef;
        public bool Enabled;
    }

    public enum ShopMenuTabSwapperType
    {
        /// <summary>
        /// None marks that no tab is open. The numbers are the values QuickSwapTab(int) accepts.
        /// </summary>
        None = -1,
        Shop = 0,
        Sinergies = 1,
        ShopKeepers = 2,
        Shrines = 3,
        BossesZ5 = 4,
        Nanatal = 5,
        Rank = 6,
        History = 7,
        Rules = 8,
        Terms = 9,
        Quests = 10
    }

    void HotkeyProccessPC(InputAction.CallbackContext callbackContext)
    {
        if (IsTermsLocked)
        {
            return;
        }

        // The action value counts from 1. For example, a value of 3 gives index 2, the third
        // enabled tab in enumeration order, and a value of 0 gives -1, which is rejected below.
        int index = (int) callbackContext.ReadValue<float>() - 1;

        if (ClassicSwapSlot.Instance)
        {
            // While a slot exists, every hotkey goes to it, whatever the tab.
            ClassicSwapSlot.Instance.SelectByIndex(index);
            return;
        }

        List<KeyValuePair<ShopMenuTabSwapperType, ShopMenuTabSwapperAux>> enabledTabs =
            buttonRelations.Where(x => x.Value.Enabled).ToList();
        if (index < 0 || index > enabledTabs.Count - 1)
        {
            return;
        }

        KeyValuePair<ShopMenuTabSwapperType, ShopMenuTabSwapperAux> targetTab = enabledTabs.SafeIndex(index);

        // Read before CloseAll resets previousOpened. Pressing the current tab's hotkey therefore
        // closes it and leaves the strip showing.
        bool isTargetTabCurrent = IsTabCurrent(targetTab.Key);
        CloseAll();

        if (!isTargetTabCurrent)
        {
            OpenTab(targetTab.Key);
        }
    }

    /// <summary>Enables/disables a tab's strip button (e.g. Shrines locked until 2 Mythic synergies).</summary>
    public void SetButtonEnabled(ShopMenuTabSwapperType type, bool enable)
    {
        if (!buttonRelations.TryGetValue(type, out ShopMenuTabSwapperAux aux))
        {
            return;
        }

        aux.ButtonRef.gameObject.SetActive(enable);
        aux.Enabled = enable;
        // Writes the edited struct copy back.
        buttonRelations[type] = aux;
        // The set of enabled tabs changed, so the hotkeys are renumbered.
        UpdatehotkeyIndicators();
        NotifyTabsChanged();
    }

    /// <summary>Pushes strip changes to listeners (the shop's quick-tab bar) —
    /// every show/hide/swap path calls this.</summary>
    void NotifyTabsChanged()
    {
        OnTabsChanged?.Invoke();
    }

    void UpdatehotkeyIndicators()
    {
        // Enabled tabs take these keys in enumeration order, so the nth enabled tab shows the key
        // that HotkeyProccessPC maps to index n-1.
        List<HotkeyType> hotkeysList = new List<HotkeyType>() {
            HotkeyType.TabQuick1,
            HotkeyType.TabQuick2,
            HotkeyType.TabQuick3,
            HotkeyType.TabQuick4,
            HotkeyType.TabQuick5,
            HotkeyType.TabQuick6,
            HotkeyType.TabQuick7,
            HotkeyType.TabQuick8,
            HotkeyType.TabQuick9
        };

        foreach (var (type, aux) in buttonRelations)
        {
            if (aux.Enabled)
            {
                // Disabled tabs keep whatever hotkey their indicator last showed.
                hotkeyIndicators[type]?.SetHotkey(hotkeysList.First());
                hotkeysList.RemoveAt(0);
            }
        }
    }
}

/// <summary>
/// Enables the Shrines tab once the Mythic synergy count reaches 2, or at start when the DeityAltar
/// modifier is on.
/// </summary>
public class ShrineButtonEnabler : MonoBehaviour
{
    public GameObject TargetButton;

    /// <summary>
    /// Starts at 0, so the first update that finds 2 or more Mythic synergies raises the alert.
    /// </summary>
    int lastSinergyAmount;

    void Start()
    {
        if (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.DeityAltar))
        {
            // With the modifier on, OnEnable skips the subscription, so the tab stays enabled.
            ShopMenuTabSwapper.SetEnabledIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines, true);
            return;
        }

        UpdateState();
    }

    void OnEnable()
    {
        if (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.DeityAltar))
        {
            return;
        }

        SynergyManager.OnSynergyChanged += UpdateState;
    }

    void OnDisable()
    {
        // Removing a handler that was never added leaves the event unchanged.
        SynergyManager.OnSynergyChanged -= UpdateState;
    }

    void UpdateState(SynergyData _, int __)
    {
        UpdateState();
    }

    void UpdateState()
    {
        int mythicAmount = SynergyManager.Instance.GetSynergyAmount(SynergyManager.Instance.GetSynergyByName("Mythic"));

        // Alerts only on the crossing. For example, going from 1 to 2 alerts once, 2 to 3 does
        // not, and dropping below 2 disables the tab.
        if (lastSinergyAmount < 2 && mythicAmount >= 2 && TargetButton != null)
        {
            // TargetButton must carry an AlertIconEntity.
            TargetButton.GetComponent<AlertIconEntity>().AlertStart();
        }

        ShopMenuTabSwapper.SetEnabledIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines, mythicAmount >= 2);

        lastSinergyAmount = mythicAmount;
    }
}

/// <summary>
/// Forwards open and close to the swapper when one exists. Otherwise it toggles a fallback screen.
/// </summary>
public class ShopMenuTabSwapperForButtons : MonoBehaviour
{
    [SerializeField] ShopMenuTabSwapper.ShopMenuTabSwapperType type;

    [SerializeField] GameObject screenWithoutTabs;

    public void OpenTab()
    {
        if (ShopMenuTabSwapper.Instance)
        {
            // Subject to the Terms lock and slot routing, like any other OpenTab call.
            ShopMenuTabSwapper.Instance.OpenTab(type);
            return;
        }

        if (screenWithoutTabs)
        {
            screenWithoutTabs.SetActive(true);
        }
    }

    public void CloseTab()
    {
        if (ShopMenuTabSwapper.Instance)
        {
            ShopMenuTabSwapper.Instance.CloseTab(type);
            return;
        }

        if (screenWithoutTabs)
        {
            screenWithoutTabs.SetActive(false);
        }
    }
}
