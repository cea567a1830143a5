/*
 * Fills a scrollable grid with one cell per allowed item and sets up controller navigation for it.
 * On enable it drops the previous cells and builds new ones from the Common, Rare, Epic and
 * Legendary lists, plus the unique and consumable lists when consumableAndUnique is set. It then
 * links the cells as a grid and registers tags that join the grid's edges to the outside tags in
 * navigationTagsOut. While subscribed to tab changes it reloads item lists and re-randomizes the
 * starting items; buying any hero or disabling the object ends that subscription. ToggleBanButton
 * bans every non-basic item at once, or returns them all to neutral when all are already banned.
 */
using UnityEngine;

using TMPro;
using Lean.Localization;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;


public class ItemPool : MonoBehaviour
{
    [SerializeField]
    GameObject itemCell;
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    GameObject cellsPanel;
    [SerializeField]
    TMP_Text title;
    [SerializeField]
    RandomizeStartingItems randomizeItemsButton;

    [SerializeField]
    public List<ItemCellPool> cells = new List<ItemCellPool>();

    [SerializeField]
    bool consumableAndUnique;

    TabControllerFlicker tabControllerFlicker;

    /// <summary>
    /// Grid width used for both edge detection and ConnectGrid. It must be above zero because it is
    /// used as a modulo divisor.
    /// </summary>
    public int CollumCount = 6;

    [SerializeField]
    TagButtonEntry navigationTagsOut = new TagButtonEntry();
    [SerializeField]
    bool navigationLeftTrick;

    private void Awake()
    {
        tabControllerFlicker = gameObject.GetComponentPlugged<TabControllerFlicker>();
    }

    /// <summary>
    /// Guards against adding or removing the Refresh handler twice.
    /// </summary>
    bool registered;

    void OnDisable()
    {
        UnregisterTabs();
        // Removes the hero-buy handler, which is the HeroDataRework overload below.
        PartyHero.OnAnyHeroBuy -= UnregisterTabs;
    }

    public void Save()
    {
        WickedSaveManager.Instance.SaveAll();
    }

    void RegisterTabs()
    {
        // Also skips when Awake found no TabControllerFlicker, so both register and unregister are
        // harmless in that case.
        if (registered || tabControllerFlicker == false)
        {
            return;
        }
        registered = true;
        tabControllerFlicker.OnTabChange += Refresh;
    }
    void UnregisterTabs(HeroDataRework a)
    {
        UnregisterTabs();
    }
    void UnregisterTabs()
    {
        if (!registered || tabControllerFlicker == false)
        {
            return;
        }
        registered = false;
        tabControllerFlicker.OnTabChange -= Refresh;
    }

    void OnEnable()
    {
        RegisterTabs();
        // After any hero purchase, the overload below drops the tab subscription while the pool
        // stays enabled.
        PartyHero.OnAnyHeroBuy += UnregisterTabs;

        List<ItemData> itemList = new List<ItemData>();
        foreach (var item in cells)   // Not the most efficient way but also not the worst. Simple and readable code with abstraction.
        {
            // The cell's parent GameObject is destroyed rather than the cell; destroyed cells and
            // cells without a parent are skipped.
            if (item && item.gameObject.transform.parent)
            {
                Destroy(item.gameObject.transform.parent.gameObject);
            }
        }
        cells.Clear();

        itemList.AddRange(ItemManager.GetAllowedItems("Common"));
        itemList.AddRange(ItemManager.GetAllowedItems("Rare"));
        itemList.AddRange(ItemManager.GetAllowedItems("Epic"));
        itemList.AddRange(ItemManager.GetAllowedItems("Legendary"));

        if (consumableAndUnique)
        {
            itemList.AddRange(ItemManager.ItemListUniqueReference);
            itemList.AddRange(ItemManager.ItemListConsumableReference);
        }

        foreach (var item in itemList)
        {
            AddItem(item);
        }

        title.text = LeanLocalization.GetTranslationText("ItemsPool");

        // Fix the scroll rect selection navigation jitter
        cells.ForEach(x => x.GetComponent<ScrollButtonSelector>().ScrollRect = scrollRect);

        // Built in the same order as cells, so an index here is the same grid position used by the
        // edge math.
        List<UnityEngine.UI.Selectable> selectables = cells.Select(x => x.GetComponent<UnityEngine.UI.Selectable>()).ToList();
        SetupNavigationTags(selectables, CollumCount);

        // Fix navigating between two rows that have different amount of items
        NavigationHelper.ConnectGrid(selectables, CollumCount);

        // Focus the first item
        if (cells.IsEmpty() == false)
        {
            // Only the first cell receives this component, and only when at least one item was
            // added.
            cells[0].gameObject.AddComponent<OnEnableClickCrownpendium>();
        }
    }

    public void Refresh(int tab)
    {
        // The tab index is not read; every tab change reloads the lists and re-randomizes when the
        // button is assigned.
        ItemManager.ReloadCurrentItemLists();

        if (randomizeItemsButton)
        {
            randomizeItemsButton.RandomizeItems();
        }
    }

    public void AddItem(ItemData itemData)
    {
        ItemCellPool item = Instantiate(itemCell, cellsPanel.transform).GetComponentInChildren<ItemCellPool>();
        item.Setup(itemData);
        item.pool = this;
        cells.Add(item);
    }

    void OnDestroy()
    {
        // The counter is static and shared across instances, so destroying the pool restarts tag
        // numbering at zero.
        tagIDCounter = 0;
    }

    static int tagIDCounter = 0; // This prevents tag collisions if this menu was re-opened more than once
    private void SetupNavigationTags(List<Selectable> selectables, int colCount)
    {
        if (TagButtonDynamicNavigationManager.Instance == null)
        {
            return;
        }
        // This functionality will automatically assign tag names to all given selectables based on if they belong to the edges or corners
        // The resulting tags will spread (if valid) to the given input & output navigation
        int count = selectables.Count;
        List<Selectable> upEdge = new List<Selectable>();
        List<Selectable> downEdge = new List<Selectable>();
        List<Selectable> leftEdge = new List<Selectable>();
        List<Selectable> rightEdge = new List<Selectable>();

        // Example with 14 cells and 6 columns: top edge is 0-5, bottom edge is 8-13 (nothing sits
        // six below them), left edge is 0, 6, 12 and right edge is 5 and 11. Null entries are
        // skipped but still count as positions.
        for (int i = 0; i < count; ++i)
        {
            if (selectables[i] == null)
                continue;

            if (i < colCount)
            {
                upEdge.Add(selectables[i]);
            }

            if (i + colCount >= count)  // Behavior for broken line.
            {
                downEdge.Add(selectables[i]);
            }

            if (i % colCount == 0)
            {
                leftEdge.Add(selectables[i]);
            }

            if ((i + 1) % colCount == 0)
            {
                rightEdge.Add(selectables[i]);
            }

        }

        // Use this to link the navigation for this list in
        List<string> upEdgeLinks = new List<string>();
        List<string> downEdgeLinks = new List<string>();
        List<string> leftEdgeLinks = new List<string>();
        List<string> rightEdgeLinks = new List<string>();

        // They are not unique items
        HashSet<Selectable> allSelectables = new HashSet<Selectable>(upEdge);
        // Merging the edges means a corner cell, such as index 0 on both top and left, gets a
        // single tag.
        allSelectables.AddRange(downEdge);
        allSelectables.AddRange(leftEdge);
        allSelectables.AddRange(rightEdge);


        // Create new navigation & generate a unique ID based on the object name, ID counter & index of the selectable
        foreach (var selectable in allSelectables)
        {
            // The counter increments once per edge cell and is never reused until OnDestroy, so
            // reopening the menu yields new names.
            string tagName = $"ItemPool_{this.gameObject.name}_TagID{tagIDCounter++}";
            TagButtonDynamicNavigationManager.Instance.CreateNewTag(tagName, selectable.gameObject);

            // Each edge the cell lies on registers its own connection entry, so a corner gets two
            // entries under the same tag.
            if (upEdge.Contains(selectable))
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                    new TagButtonEntry(tagName)
                    {
                        UpNavigation = new List<string>(navigationTagsOut.UpNavigation)   // Copy - remove references for removal
                    });
                upEdgeLinks.Add(tagName);
            }

            if (downEdge.Contains(selectable))
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                    new TagButtonEntry(tagName)
                    {
                        DownNavigation = new List<string>(navigationTagsOut.DownNavigation)
                    });
                downEdgeLinks.Add(tagName);
            }

            if (leftEdge.Contains(selectable))
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                    new TagButtonEntry(tagName)
                    {
                        LeftNavigation = new List<string>(navigationTagsOut.LeftNavigation)
                    });
                leftEdgeLinks.Add(tagName);
            }

            if (rightEdge.Contains(selectable))
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                    new TagButtonEntry(tagName)
                    {
                        RightNavigation = new List<string>(navigationTagsOut.RightNavigation)
                    });
                rightEdgeLinks.Add(tagName);
            }
        }

        // Reverse links: pressing down from any outer up tag can reach every top-edge tag, and
        // likewise for the other directions below.
        foreach (var item in navigationTagsOut.UpNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
            new TagButtonEntry(item)
            {
                DownNavigation = new List<string>(upEdgeLinks)
            });
        }

        foreach (var item in navigationTagsOut.DownNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
            new TagButtonEntry(item)
            {
                UpNavigation = new List<string>(downEdgeLinks)
            });
        }

        if (navigationLeftTrick)
        {
            foreach (var item in navigationTagsOut.LeftNavigation)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                new TagButtonEntry(item)
                {
                    RightNavigation = new List<string>(leftEdgeLinks)
                });
            }
        }

        foreach (var item in navigationTagsOut.RightNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
            new TagButtonEntry(item)
            {
                LeftNavigation = new List<string>(rightEdgeLinks)
            });
        }
    }

    public void ToggleBanButton()
    {
        bool remove = true;

        // remove stays true only when every non-basic cell is already banned, which includes the
        // case with no non-basic cells.
        foreach (var itemCell in cells)
        {
            if (itemCell.data.IsBasic == false && itemCell.state != ItemPoolState.banned)
            {
                remove = false;
                break;
            }
        }

        // Example: with 3 non-basic items of which 2 are banned, all 3 get banned; once all 3 are
        // banned, the next call makes all 3 neutral. Basic items are never changed.
        foreach (var itemCell in cells)
        {
            if (!itemCell.data.IsBasic)
            {
                if (remove)
                {
                    itemCell.SetNeutralVisual();
                    ItemManager.PlayerNeutralItem(itemCell.data);
                }
                else
                {
                    itemCell.SetBanVisual();
                    ItemManager.PlayerRemoveItem(itemCell.data);
                }
            }
        }
    }
}
