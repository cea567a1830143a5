/*
 * Builds the compendium grid as a scene-persistent singleton. UpdateItems destroys the old cells
 * and spawns one cell per allowed item in rarity order, then a locked placeholder for each locked
 * item, skipping items hidden from the compendium. It then wires explicit Selectable navigation
 * for a ten-column grid that wraps around through the continue button. Show pauses the game and
 * rebuilds the grid, and Hide unpauses it.
 */
using System.Collections.Generic;
using BRAVETOR.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CompendiumController : MonoBehaviour
{
    [SerializeField] private Button continueButton;
    [SerializeField] ScrollRect scrollRect;

    [SerializeField] GameObject itemPanel;
    [SerializeField] GameObject itemBasePrefab;

    [SerializeField] GameObject canvas;

    [SerializeField] private List<GameObject> itemList = new List<GameObject>();

    public static CompendiumController Instance;
    public CompendiumCell SelectedCell;

    public void Awake()
    {
        // A duplicate destroys itself, so the first instance is the one kept.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void Hide()
    {
        HelperExtras.Unpause();
        canvas.SetActive(false);
    }
    public void Show()
    {
        HelperExtras.Pause();
        canvas.SetActive(true);
        // Set on every Show, because the object survives scene loads and Camera.main can differ
        // from scene to scene.
        canvas.GetComponent<Canvas>().worldCamera = Camera.main;
        UpdateItems();
    }

    public void Start()
    {
        UpdateItems();
    }

    public void UpdateItems()
    {
        // Clear Compendium
        foreach (var item in itemList)
        {
            if (item)
            {
                Destroy(item);
            }
        }
        itemList.Clear();

        SpawnCellsFromList(ItemManager.GetAllowedItems("Common"));
        SpawnCellsFromList(ItemManager.GetAllowedItems("Rare"));
        SpawnCellsFromList(ItemManager.GetAllowedItems("Epic"));
        SpawnCellsFromList(ItemManager.GetAllowedItems("Legendary"));
        SpawnCellsFromList(ItemManager.GetAllowedItems("Consumable"));
        SpawnCellsFromList(ItemManager.GetAllowedItems("Unique"));

        // locked/unavailable items
        SpawnLockedCells(ItemManager.GetLockedItems());

        // With no cells, the navigation is left untouched.
        if (itemList.IsEmpty()) return;

        var firstElement = itemList[0].GetComponent<Selectable>();
        var lastElement = firstElement;

        // Left and right follow list order, while up and down jump ten cells. With 25 cells, cell
        // 3 goes down to 13, cell 17 goes down to the continue button and cell 7 goes up to the
        // first cell. At i = 0 the first cell links to itself, and later steps overwrite those
        // links.
        for (int i = 0; i < itemList.Count; i++)
        {
            // top down sel chain
            var item = itemList[i].GetComponent<Selectable>();
            var lastNavigation = lastElement.navigation;
            lastNavigation.selectOnRight = item;
            lastElement.navigation = lastNavigation;

            var currentNavigation = item.navigation;
            currentNavigation.selectOnLeft = lastElement;
            currentNavigation.selectOnDown = i + 10 < itemList.Count ? itemList[i + 10].GetComponent<Selectable>() : continueButton;
            currentNavigation.selectOnUp = i - 10 > -1 ? itemList[i - 10].GetComponent<Selectable>() : firstElement;
            item.navigation = currentNavigation;

            lastElement = item;
        }

        // Wrap-around: the last cell leads right to the first cell and down to the button, the
        // first cell leads left to the last cell and up to the button, and the button links up to
        // the last cell and down to the first.
        var lastItem = itemList.Last().GetComponent<Selectable>();
        var navigationLast = lastItem.navigation;
        navigationLast.selectOnRight = firstElement;
        navigationLast.selectOnDown = continueButton;
        lastItem.navigation = navigationLast;

        var navigationFirst = firstElement.navigation;
        navigationFirst.selectOnLeft = lastItem;
        navigationFirst.selectOnUp = continueButton;
        firstElement.navigation = navigationFirst;

        var navigationButton = continueButton.navigation;
        navigationButton.selectOnUp = lastItem;
        navigationButton.selectOnDown = firstElement;
        continueButton.navigation = navigationButton;
    }

    /// <summary>
    /// The prefab needs CompendiumCell and ScrollButtonSelector components, and each cell is handed
    /// the scroll view.
    /// </summary>
    void SpawnCellsFromList(List<ItemData> list)
    {
        foreach (var item in list)
        {
            // Create UI cell and spawn in for each item : 
            if (!item.HideInCompendium)
            {
                var o = Instantiate(itemBasePrefab, itemPanel.transform.position, Quaternion.identity, itemPanel.transform);
                var cell = o.GetComponent<CompendiumCell>();
                cell.Setup(item);
                itemList.Add(cell.gameObject);
                cell.GetComponent<ScrollButtonSelector>().ScrollRect = scrollRect;
            }
        }
    }

    void SpawnLockedCells(List<ItemData> list)
    {
        foreach (var item in list)
        {
            // Create UI cell and spawn in for each item : 
            if (!item.HideInCompendium)
            {
                var o = Instantiate(itemBasePrefab, itemPanel.transform.position, Quaternion.identity, itemPanel.transform);
                var cell = o.GetComponent<CompendiumCell>();
                // The locked item itself is not stored, so its cell shows only the placeholder.
                cell.Setup(null); // Locked cell
                itemList.Add(cell.gameObject);
                cell.GetComponent<ScrollButtonSelector>().ScrollRect = scrollRect;
            }
        }
    }
}
