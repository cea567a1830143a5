/*
 * Rebuilds the achievement grid each time the object is enabled. It destroys the previous cells'
 * parents, collects every achievement from AchievementManager, sorts them and instantiates one
 * cell per achievement. Controller navigation is then wired twice. NavigationHelper.ConnectGrid
 * links cells inside the grid by CollumCount columns. SetupNavigationTags tags the cells on the
 * grid's edges so the tag navigation manager can move between them and the outside tags held in
 * navigationTagsOut. The RegisterTabs pair only flips a flag and is hooked to
 * PartyHero.OnAnyHeroBuy while the object is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPool : MonoBehaviour
{
    [SerializeField]
    private GameObject achievementCell;
    [SerializeField]
    public List<AchievementCellPool> cells = new List<AchievementCellPool>();
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private GameObject cellsPanel;
    [SerializeField]
    public TMP_Text title;
    [SerializeField]
    public AchievementPageInCrownpendium page;

    private TabControllerFlicker tabControllerFlicker;
    /// <summary>
    /// Set by RegisterTabs and cleared by UnregisterTabs; neither changes it when
    /// tabControllerFlicker is missing.
    /// </summary>
    private bool registered;
    public int CollumCount = 6;
    private void Awake()
    {
        tabControllerFlicker = gameObject.GetComponentPlugged<TabControllerFlicker>();
    }
    private void OnDisable()
    {
        // Removes the handler added in OnEnable, so enabling again does not leave two
        // subscriptions.
        PartyHero.OnAnyHeroBuy -= UnregisterTabs;
        UnregisterTabs();
    }
    void RegisterTabs()
    {
        
        if (registered)
            return;
        if (!tabControllerFlicker)
            return;
        registered = true;
    }
    /// <summary>
    /// Discards the hero argument so the method matches the OnAnyHeroBuy event signature.
    /// </summary>
    void UnregisterTabs(HeroDataRework _)
    {
        UnregisterTabs();
    }
    void UnregisterTabs()
    {
        if (!registered)
            return;

        if (!tabControllerFlicker)
            return;
        registered = false;
    }
    private void OnEnable()
    {
        RegisterTabs();
        PartyHero.OnAnyHeroBuy += UnregisterTabs;

        List<AchievementData> list = new List<AchievementData>();

        // Destroys the parent object of each previous cell rather than the cell itself; Unity's
        // Destroy takes effect after the current update, and the list is cleared right away.
        foreach (AchievementCellPool cell in cells)
        {
            if (cell && cell.transform.parent)
            {
                Destroy(cell.gameObject.transform.parent.gameObject);
            }
        }

        cells.Clear();

        // Iterating through the primary dictionary and adding items to the new list
        foreach (System.Collections.Generic.KeyValuePair<int, AchievementData> item in AchievementManager.Instance.Achievements)
        {
            AchievementData _achievment;
            (int _, _achievment) = item;
            list.Add(_achievment);
        }
        // OrderBy on a bool puts false first. Completed achievements therefore sort first, and
        // each ThenBy puts achievements without that tag ahead of those with it, earlier tags
        // taking precedence. Reverse then flips everything, so incomplete achievements are added
        // first and, among equals, those with the earliest-listed tag lead. For example, an
        // incomplete achievement tagged start is added before an incomplete one tagged only maw.
        // Full ties end up in reverse dictionary order.
        list = list
    .OrderBy(_achiev => !_achiev.Completed)
    .ThenBy(_achiev => _achiev.Tags.Contains("start"))
    .ThenBy(_achiev => _achiev.Tags.Contains("upgrade"))
    .ThenBy(_achiev => _achiev.Tags.Contains("elite"))
    .ThenBy(_achiev => _achiev.Tags.Contains("combat"))
    .ThenBy(_achiev => _achiev.Tags.Contains("tutorial"))
    .ThenBy(_achiev => _achiev.Tags.Contains("challenge"))
    .ThenBy(_achiev => _achiev.Tags.Contains("level"))
    .ThenBy(_achiev => _achiev.Tags.Contains("lore"))
     .ThenBy(_achiev => _achiev.Tags.Contains("equip"))
      .ThenBy(_achiev => _achiev.Tags.Contains("captainlore1"))
       .ThenBy(_achiev => _achiev.Tags.Contains("captainlore2"))
        .ThenBy(_achiev => _achiev.Tags.Contains("shop"))
    .ThenBy(_achiev => _achiev.Tags.Contains("boss1"))
    .ThenBy(_achiev => _achiev.Tags.Contains("boss2"))
    .ThenBy(_achiev => _achiev.Tags.Contains("boss3"))
    .ThenBy(_achiev => _achiev.Tags.Contains("boss4"))
    .ThenBy(_achiev => _achiev.Tags.Contains("boss5"))
    .ThenBy(_achiev => _achiev.Tags.Contains("synergy"))
    .ThenBy(_achiev => _achiev.Tags.Contains("hero"))
    .ThenBy(_achiev => _achiev.Tags.Contains("thebard"))
    .ThenBy(_achiev => _achiev.Tags.Contains("pickpocket"))
    .ThenBy(_achiev => _achiev.Tags.Contains("ipdrasil"))
    .ThenBy(_achiev => _achiev.Tags.Contains("wagon"))
    .ThenBy(_achiev => _achiev.Tags.Contains("parade"))
    .ThenBy(_achiev => _achiev.Tags.Contains("robbery"))
    .ThenBy(_achiev => _achiev.Tags.Contains("sculpturefestival"))
    .ThenBy(_achiev => _achiev.Tags.Contains("fishingepisode"))
    .ThenBy(_achiev => _achiev.Tags.Contains("ropebridge"))
    .ThenBy(_achiev => _achiev.Tags.Contains("riskescort"))
    .ThenBy(_achiev => _achiev.Tags.Contains("cursedportal"))
    .ThenBy(_achiev => _achiev.Tags.Contains("academy"))
    .ThenBy(_achiev => _achiev.Tags.Contains("pet"))
    .ThenBy(_achiev => _achiev.Tags.Contains("king"))
    .ThenBy(_achiev => _achiev.Tags.Contains("maw"))
    .ToList();
        list.Reverse();
        foreach (AchievementData achievement in list)
        {
            AddAchievement(achievement);
        }

        title.text = Lean.Localization.LeanLocalization.GetTranslationText("AchievementsPool");

        // Every cell object needs ScrollButtonSelector and Selectable components, or these lines
        // throw.
        cells.ForEach(x => x.GetComponent<ScrollButtonSelector>().ScrollRect = null);
        var selectables = cells.Select(x => x.GetComponent<Selectable>()).ToList();
        SetupNavigationTags(selectables, CollumCount);
        NavigationHelper.ConnectGrid(selectables, CollumCount);

    }
    [SerializeField]
    private TagButtonEntry navigationTagsOut = new TagButtonEntry();
    /// <summary>
    /// Static, so IDs keep counting across pools and rebuilds until any pool is destroyed and
    /// resets it to 0.
    /// </summary>
    private static int tagIDCounter = 0;
    private void OnDestroy()
    {
        tagIDCounter = 0;
    }
    private void SetupNavigationTags(List<Selectable> selectables, int colCount)
    {
        // Without a tag navigation manager no tags are made, and only the ConnectGrid links apply.
        if (TagButtonDynamicNavigationManager.Instance == null) return;

        int count = selectables.Count;
        List<string> topTags = new List<string>();
        List<string> bottomTags = new List<string>();
        List<string> leftTags = new List<string>();
        List<string> rightTags = new List<string>();

        HashSet<Selectable> uniqueSelectables = new HashSet<Selectable>();

        // Collects each edge cell once. With 6 columns and 14 cells, indices 0–5 are top, 8–13 are
        // bottom because i + 6 ≥ 14, 0, 6 and 12 are left, and 5 and 11 are right, so only index 7
        // gets no tag.
        for (int i = 0; i < count; i++)
        {
            if (selectables[i] == null) continue;

            if (i < colCount)
                uniqueSelectables.Add(selectables[i]);

            if (i + colCount >= count)
                uniqueSelectables.Add(selectables[i]);

            if (i % colCount == 0)
                uniqueSelectables.Add(selectables[i]);

            if ((i + 1) % colCount == 0)
                uniqueSelectables.Add(selectables[i]);
        }

        foreach (var selectable in uniqueSelectables)
        {
            int index = selectables.IndexOf(selectable);
            // Each edge cell gets one fresh ID, and a corner cell registers several connections
            // under that same ID, one per edge it lies on.
            string newTagID = $"AchievementPool_{gameObject.name}_TagID{tagIDCounter++}";

            TagButtonDynamicNavigationManager.Instance
                .CreateNewTag(newTagID, selectable.gameObject);

            // Edge cells point outward to the matching outside tags from navigationTagsOut, and
            // their IDs are gathered per side for the reverse links.
            if (index < colCount)
            {
                TagButtonDynamicNavigationManager.Instance
                    .RegisterNewTagConnection(new TagButtonEntry(newTagID)
                    { UpNavigation = new(navigationTagsOut.UpNavigation) });
                topTags.Add(newTagID);
            }
            if (index + colCount >= count)
            {
                TagButtonDynamicNavigationManager.Instance
                    .RegisterNewTagConnection(new TagButtonEntry(newTagID)
                    { DownNavigation = new(navigationTagsOut.DownNavigation) });
                bottomTags.Add(newTagID);
            }
            if (index % colCount == 0)
            {
                TagButtonDynamicNavigationManager.Instance
                    .RegisterNewTagConnection(new TagButtonEntry(newTagID)
                    { LeftNavigation = new(navigationTagsOut.LeftNavigation) });
                leftTags.Add(newTagID);
            }
            if ((index + 1) % colCount == 0)
            {
                TagButtonDynamicNavigationManager.Instance
                    .RegisterNewTagConnection(new TagButtonEntry(newTagID)
                    { RightNavigation = new(navigationTagsOut.RightNavigation) });
                rightTags.Add(newTagID);
            }
        }

        // Reverse links: every outside tag above the grid moves down to all top-row tags, and the
        // other three sides are linked the same way.
        foreach (string navigationTag in navigationTagsOut.UpNavigation)
            TagButtonDynamicNavigationManager.Instance
                .RegisterNewTagConnection(new TagButtonEntry(navigationTag)
                { DownNavigation = new(topTags) });

        foreach (string navigationTag in navigationTagsOut.DownNavigation)
            TagButtonDynamicNavigationManager.Instance
                .RegisterNewTagConnection(new TagButtonEntry(navigationTag)
                { UpNavigation = new(bottomTags) });

        foreach (string navigationTag in navigationTagsOut.LeftNavigation)
            TagButtonDynamicNavigationManager.Instance
                .RegisterNewTagConnection(new TagButtonEntry(navigationTag)
                { RightNavigation = new(leftTags) });

        foreach (string navigationTag in navigationTagsOut.RightNavigation)
            TagButtonDynamicNavigationManager.Instance
                .RegisterNewTagConnection(new TagButtonEntry(navigationTag)
                { LeftNavigation = new(rightTags) });
    }


    public void AddAchievement(AchievementData achievementData)
    {
        // The cell component may sit on the prefab root or a child, and pool is assigned only
        // after Setup has run.
        GameObject newCell = Instantiate(achievementCell, cellsPanel.transform);

        AchievementCellPool cellScript = newCell.GetComponentInChildren<AchievementCellPool>();
        cellScript.Setup(achievementData);
        cellScript.pool = this;
        cells.Add(cellScript);
    }
}
