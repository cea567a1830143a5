using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quick switcher between shop tabs, holding one <see cref="ShopQuickTabButton"/> per
/// tab type; each button is visible iff its tab is enabled and isn't the current one.
/// Refresh is event-driven off <see cref="ShopMenuTabSwapper.OnTabsChanged"/> with a
/// Start re-check for construction order.
/// </summary>
public class ShopQuickTabBar : MonoBehaviour
{
    [SerializeField] ShopQuickTabButton buttonPrefab;
    List<ShopQuickTabButton> buttons = new();

    void Awake()
    {
        // Buttons are collected once, including inactive ones, since Refresh deactivates them and
        // they must still be found later.
        buttons = GetComponentsInChildren<ShopQuickTabButton>(true).ToList();
    }

    void OnEnable()
    {
        ShopMenuTabSwapper.OnTabsChanged += Refresh;
        // Refreshes on enable so tab changes made while the bar was disabled show up.
        Refresh();
    }

    void OnDisable()
    {
        ShopMenuTabSwapper.OnTabsChanged -= Refresh;
    }

    void Start()
    {
        // Covers the case where the swapper's Awake ran after this OnEnable, leaving Instance
        // unset at that point.
        Refresh();
    }

    void Refresh()
    {
        ShopMenuTabSwapper swapper = ShopMenuTabSwapper.Instance;
        if (!swapper)
        {
            return;
        }

        foreach (ShopQuickTabButton button in buttons)
        {
            // Hidden when the tab is disabled or already current; a type with no swapper entry is
            // never shown.
            bool show = swapper.IsTabEnabled(button.TargetTab) && !swapper.IsTabCurrent(button.TargetTab);
            button.gameObject.SetActive(show);
        }
    }
}

/// <summary>
/// One quick-switch target: a button configured with a tab type and routed through
/// <see cref="ShopMenuTabSwapper.QuickSwapTab(ShopMenuTabSwapper.ShopMenuTabSwapperType)"/>.
/// </summary>
[RequireComponent(typeof(Button))]
public class ShopQuickTabButton : MonoBehaviour
{
    [SerializeField] ShopMenuTabSwapper.ShopMenuTabSwapperType targetTab;

    public ShopMenuTabSwapper.ShopMenuTabSwapperType TargetTab => targetTab;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(QuickSwap);
    }

    void QuickSwap()
    {
        if (!ShopMenuTabSwapper.Instance)
        {
            return;
        }

        ShopMenuTabSwapper.Instance.QuickSwapTab(targetTab);
    }
}
