/*
 * Builds a grid of hero cells each time the object is enabled, one per hero from
 * HeroDataManager.GetAllHeroes(false), and keeps the shop and the title count in step with the
 * hero pool. Tab changes and the randomize buttons rewrite the pool through HeroDataManager, then
 * UpdateShopPool refreshes the seller and the title. Edge cells of the grid get dynamic navigation
 * tags, linked both ways to the outside tags listed in navigationTagsOut. The tab handler is added
 * on enable and removed on disable or on any hero purchase, guarded by the registered flag.
 */
using DG.Tweening;
using Lean.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class HeroPool : MonoBehaviour
{
    /// <summary>
    /// Rebuilt on each OnEnable in GetAllHeroes order, which is also the row-major grid order used
    /// for navigation.
    /// </summary>
    [SerializeField] public List<HeroCellPool> cells = new List<HeroCellPool>();
    [SerializeField] GameObject heroCell;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] GameObject cellsPanel;
    [SerializeField] public TMP_Text title;

    /// <summary>
    /// Grid column count used for navigation; it must be above zero, because SetupNavigationTags
    /// takes indices modulo it.
    /// </summary>
    public int CollumCount = 6;

    /// <summary>
    /// Outside tags for each direction: edge cells navigate out to them, and they get links back to
    /// the edge cells.
    /// </summary>
    [SerializeField] private TagButtonEntry navigationTagsOut = new TagButtonEntry();

    TabControllerFlicker tabControllerFlicker;
    private void Awake()
    {
        tabControllerFlicker = gameObject.GetComponentPlugged<TabControllerFlicker>();
    }
    /// <summary>
    /// Keeps FillHeroPool from being added to OnTabChange twice or removed when it was never added.
    /// </summary>
    bool registered;

    void RegisterTabs()
    {
        if (registered || !tabControllerFlicker)
        {
            return;
        }

        registered = true;
        //can use action.AddListener(FillHeroPool) to avoid garbace, but much less readable
        tabControllerFlicker.OnTabChange += FillHeroPool;
    }
    /// <summary>
    /// Overload that matches the OnAnyHeroBuy signature, so after any hero purchase tab changes
    /// stop refilling the pool until the next OnEnable.
    /// </summary>
    void UnregisterTabs(HeroDataRework _)
    {
        UnregisterTabs();
    }
    void UnregisterTabs()
    {
        if (!registered || !tabControllerFlicker)
        {
            return;
        }
        registered = false;

        tabControllerFlicker.OnTabChange -= FillHeroPool;
    }

    /// <summary>
    /// The tab index is ignored; every tab change refills the pool to its maximum and refreshes the
    /// shop.
    /// </summary>
    public void FillHeroPool(int tab)
    {
        HeroDataManager.FillPoolToMax(true);

        UpdateShopPool();
    }

    void OnEnable()
    {
        RegisterTabs();
        PartyHero.OnAnyHeroBuy += UnregisterTabs;

        // Old cells are removed by destroying the parent of each cell's transform, and the list is
        // cleared before new cells are added.
        foreach (HeroCellPool cell in cells)
        {
            if (cell != null && cell.gameObject.transform.parent)
                Destroy(cell.gameObject.transform.parent.gameObject);
        }
        cells.Clear();

        List<HeroDataRework> allHeroes = HeroDataManager.GetAllHeroes(false).ToList();

        foreach(HeroDataRework hero in allHeroes)
        {
            AddHero(hero);
        }

        UpdateText();

        cells.ForEach(x => x.ScrollRect = scrollRect);

        // Selectables keep cell order, so index i sits at row i / CollumCount and column i %
        // CollumCount.
        var tags = cells.Select(x => x.GetComponentInChildren<Selectable>()).ToList();
        SetupNavigationTags(tags, CollumCount);
        NavigationHelper.ConnectGrid(tags, CollumCount);

        // Only the first cell gets OnEnableClickCrownpendium; an empty hero list skips this step.
        if (!cells.IsEmpty())
        {
            cells[0].gameObject.AddComponent<OnEnableClickCrownpendium>();
        }
    }

    private void OnDisable()
    {
        UnregisterTabs();
        PartyHero.OnAnyHeroBuy -= UnregisterTabs;
    }

    /// <summary>
    /// The HeroCellPool is looked up in the new instance's hierarchy, then linked back to this
    /// pool.
    /// </summary>
    void AddHero(HeroDataRework hero)
    {
        GameObject newHeroCell = Instantiate(heroCell, cellsPanel.transform);

        HeroCellPool newHero = newHeroCell.GetComponentInChildren<HeroCellPool>();
        newHero.Setup(hero);
        newHero.HeroPoolRef = this;
        cells.Add(newHero);
    }

    /// <summary>
    /// After the reroll, each cell is selected or deselected to match pool membership, then the
    /// shop is refreshed.
    /// </summary>
    public void RandomizePool()
    {
        HeroDataManager.RandomizeHeroPool(false, true);

        foreach (HeroCellPool cell in cells)
        {

            if (HeroDataManager.IsHeroInPool(cell.data))
                cell.Select(true);
            else
                cell.Deselect(true);
        }

        UpdateShopPool();
    }

    public void RandomizeSynergyPool()
    {
        HeroDataManager.RandomizeHeroPool(true, true);

        foreach (HeroCellPool cell in cells)
        {

            if (HeroDataManager.IsHeroInPool(cell.data))
                cell.Select(true);
            else
                cell.Deselect(true);
        }

        UpdateShopPool();
    }

    /// <summary>
    /// FirstShop runs only when a ShopSellerHeroes instance exists; the title is updated either
    /// way.
    /// </summary>
    public void UpdateShopPool()
    {
        if (ShopSellerHeroes.Instance != null)
        {
            ShopSellerHeroes.Instance.FirstShop();
        }
        UpdateText();
    }

    void UpdateText()
    {
        // For example, a pool of 7 heroes shows the localized label followed by (7/12).
        if (title != null)
            title.text = LeanLocalization.GetTranslationText("Shop Heroes") + " (" + HeroDataManager.GetHeroPool().Count + "/" + 12 + ")";
    }

    void OnDestroy()
    {
        // The counter is static and shared by all instances, so destroying any HeroPool restarts
        // tag numbering at zero.
        tagIDCounter = 0;
    }

    private static int tagIDCounter = 0;

    /// <summary>
    /// Sorts each non-null selectable by grid edge. With colCount 6 and 14 cells, the top row is 0
    /// to 5. The bottom edge needs index + 6 &gt;= 14, so it is 8 to 13, and 8 to 11 have no cell
    /// below them. The left column is 0, 6 and 12. The right column is 5 and 11, but not 13. Null
    /// entries are skipped but still keep their index. Nothing happens when no navigation manager
    /// exists.
    /// </summary>
    private void SetupNavigationTags(List<Selectable> selectables, int colCount)
    {
        if (TagButtonDynamicNavigationManager.Instance == null)
        {
            return;
        }

        int selectablesCount = selectables.Count;

        List<Selectable> rowUp = new List<Selectable>();
        List<Selectable> rowDown = new List<Selectable>();

        List<Selectable> colLeft = new List<Selectable>();
        List<Selectable> colRight = new List<Selectable>();

        for (int li = 0; li < selectablesCount; li++)
        {
            if (selectables[li] == null)
            {
                continue;
            }
            if (li < colCount)
            {
                rowUp.Add(selectables[li]);
            }
            if (li + colCount >= selectablesCount)
            {
                rowDown.Add(selectables[li]);
            }
            if (li % colCount == 0)
            {
                colLeft.Add(selectables[li]);
            }
            if ((li + 1) % colCount == 0)
            {
                colRight.Add(selectables[li]);
            }
        }

        List<string> TARUp = new List<string>();
        List<string> TARDown = new List<string>();
        List<string> TARLeft = new List<string>();
        List<string> TARRight = new List<string>();

        // A cell on more than one edge, such as a corner, gets one tag but can receive several
        // outward connections.
        HashSet<Selectable> addToList = new HashSet<Selectable>(rowUp);
        addToList.AddRange(rowDown);
        addToList.AddRange(colLeft);
        addToList.AddRange(colRight);

        foreach (Selectable t in addToList)
        {
            //new tag (could be a method too)
            string tagName = string.Format("HeroPool_{0}_TagID{1}", gameObject.name, tagIDCounter++);
            // Each name holds the object name and a rising static counter, so tags stay unique
            // until OnDestroy resets the counter.
            TagButtonDynamicNavigationManager.Instance.CreateNewTag(tagName, t.gameObject);

            if (rowUp.Contains(t) == true)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagName)
                {
                    UpNavigation = new List<string>(navigationTagsOut.UpNavigation)
                });
                TARUp.Add(tagName);
            }
            if (rowDown.Contains(t) == true)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagName)
                {
                    DownNavigation = new List<string>(navigationTagsOut.DownNavigation)
                });
                TARDown.Add(tagName);
            }
            if (colLeft.Contains(t) == true)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagName)
                {
                    LeftNavigation = new List<string>(navigationTagsOut.LeftNavigation)
                });
                TARLeft.Add(tagName);
            }
            if (colRight.Contains(t) == true)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagName)
                {
                    RightNavigation = new List<string>(navigationTagsOut.RightNavigation)
                });
                TARRight.Add(tagName);
            }
        }
        // Back links: each outside tag above the grid navigates down to every top-row tag, and the
        // other three sides work the same way.
        foreach (string tag in navigationTagsOut.UpNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag)
            {
                DownNavigation = new List<string>(TARUp)
            });
        }
        foreach (string tag in navigationTagsOut.DownNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag)
            {
                UpNavigation = new List<string>(TARDown)
            });
        }
        foreach (string tag in navigationTagsOut.LeftNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag)
            {
                RightNavigation = new List<string>(TARLeft)
            });
        }
        foreach (string tag in navigationTagsOut.RightNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tag)
            {
                LeftNavigation = new List<string>(TARRight)
            });
        }
    }
}
