using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The classic screen's tabbed swap slot: one bar that the shop screens share, each screen
/// taking its turn at the single fixed position.
///
/// <para>
/// The availability decisions are the NEW game's, asked rather than answered:
/// <see cref="ShopMenuTabSwapper.IsTabShown"/> decides whether a screen's tab exists here.
/// Nothing is triggered by this code.
/// </para>
/// <para>
/// <see cref="debugShowAll"/> additionally shows every tab whose screen exists at all.
/// </para>
/// <para>
/// Cook, Smith and Merchant are pages of the keeper screen; the open tab follows the page.
/// </para>
/// </summary>
public class ClassicSwapSlot : MonoBehaviour
{
    /// <summary>
    /// Declaration order matters: Cook, Smith and Merchant must stay 0, 1 and 2, because keeper
    /// pages cast straight to and from these values.
    /// </summary>
    public enum Entry
    {
        Cook,
        Smith,
        Merchant,
        Shrine,
        Games,
        Nanatal
    }

    /// <summary>
    /// One selectable destination.
    /// </summary>
    [Serializable]
    public class EntryData
    {
        /// <summary>
        /// Must be unique across the list; lookups take the first entry with this value and each
        /// one gets a tab.
        /// </summary>
        public Entry Entry;
        public Sprite Icon;
        public string NameKey;
        /// <summary>Dragged tokens hovering this tab open its screen.</summary>
        public bool AcceptsTokens;
        /// <summary>Dragged refinable items hovering this tab open its screen.</summary>
        public bool AcceptsItems;
    }

    /// <summary>
    /// Reapplied to the frame on every layout pass.
    /// </summary>
    private const float PanelHeight = 141;
    /// <summary>One tab's width.</summary>
    private const float TabWidth = 24;
    /// <summary>One tab's height.</summary>
    private const float TabHeight = 22;
    /// <summary>Offset of the first tab column's centre from the panel centre.</summary>
    private const float PanelColumnX = -23;
    /// <summary>The spacing between the two columns.</summary>
    private const float ColumnPitch = -PanelColumnX;
    /// <summary>
    /// Not read here; tab rows are placed from a fixed top of 113.
    /// </summary>
    private const float FirstTabTop = 6;
    /// <summary>Vertical distance between consecutive tabs in a column.</summary>
    private const float TabRowPitch = 24;
    /// <summary>Hovering a tab while dragging opens its screen once the drag has dwelt this long.</summary>
    private const float SpringDelay = 0.4f;
    /// <summary>Blink rate of a newly available tab.</summary>
    private const float PulseHz = 2;
    /// <summary>The gap between the frame and whatever sits above it.</summary>
    private const float AboveFrameGap = 2;

    [SerializeField] private ClassicLayout layout;
    [SerializeField] private RectTransform panel;
    [SerializeField] private RectTransform body;
    [SerializeField] private RectTransform tabsRoot;
    [SerializeField] private ClassicSwapSlotTab tabTemplate;

    [SerializeField] private Sprite tabActive;
    [SerializeField] private Sprite tabSelected;
    [SerializeField] private Sprite tabInactive;
    [SerializeField] private Sprite tabNew;
    [SerializeField] private Sprite tabDrag;

    [SerializeField] private List<EntryData> entries = new List<EntryData>();

    /// <summary>
    /// Graphics that are seated above the frame's top edge.
    /// </summary>
    [SerializeField] private List<RectTransform> aboveFrame = new List<RectTransform>();

    /// <summary>Pre-release switch: every tab that exists at all, reachable or not.</summary>
    [SerializeField] private bool debugShowAll = true;

    public static ClassicSwapSlot Instance;

    private readonly List<Entry> available = new List<Entry>();
    private readonly HashSet<Entry> fresh = new HashSet<Entry>();
    private readonly List<ClassicSwapSlotTab> tabs = new List<ClassicSwapSlotTab>();
    private HashSet<Entry> previouslyAvailable = new HashSet<Entry>();
    private Entry? open;
    private bool initialized;

    private Camera cam;
    private ClassicSwapSlotTab springTab;
    private float springTimer;

    private RectTransform Frame => (RectTransform) transform;

    private static readonly Vector2 IconBox = new Vector2(20, 19);

    private void Awake()
    {
        if (!ClassicTooltips.Enabled) return;
        // With classic tooltips off, Instance stays unset, so Start and Update return early and
        // the game's own buttons stay visible.
        Instance = this;

        layout.Apply(body);
        foreach (EntryData t in entries)
        {
            // One tab per entry, made once; later layout only shows, hides and moves these.
            ClassicSwapSlotTab tab = Instantiate(tabTemplate, tabsRoot);
            tab.SetUp(this, t.Entry, t.Icon, IconBox);
            tab.gameObject.SetActive(false);
            tabs.Add(tab);
        }

        // The template sits under tabsRoot too, so it is hidden to keep it from showing as an
        // extra tab.
        tabTemplate.gameObject.SetActive(false);
    }

    private IEnumerator Start()
    {
        // Only the registered instance goes on; with the feature off, this component does nothing.
        if (Instance != this) yield break;

        cam = GetComponentInParent<Canvas>().rootCanvas.worldCamera;
        HideMenuButtons();
        // Waits one frame before the first Refresh, so the swapper has a frame to set up its tabs
        // and screens first.
        yield return null;
        Refresh();
        // Set only after the first Refresh, so tabs already present at start are never marked
        // fresh.
        initialized = true;
    }

    private void OnEnable() => ShopMenuTabSwapper.OnTabsChanged += Refresh;
    private void OnDisable() => ShopMenuTabSwapper.OnTabsChanged -= Refresh;

    /// <summary>
    /// Inspector edits refresh the live screen. Editor only in effect, by <see cref="Application.isPlaying"/>.
    /// </summary>
    private void OnValidate()
    {
        if (Application.isPlaying && initialized) Refresh();
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>
    /// Hides the game's own tab buttons without disabling them: they are faded out, made
    /// non-interactive and taken out of layout.
    /// </summary>
    private void HideMenuButtons()
    {
        foreach (ShopMenuTabSwapper.ShopMenuTabSwapperType t in new[]
                 {
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers,
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines,
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.BossesZ5,
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal
                 })
        {
            Button button = ShopMenuTabSwapper.Instance.GetTabButton(t);
            if (!button) continue;
            // Adds the components only when missing, so running this more than once leaves no
            // duplicates behind.
            if (!button.TryGetComponent(out CanvasGroup group)) group = button.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
            if (!button.TryGetComponent(out LayoutElement element)) element = button.gameObject.AddComponent<LayoutElement>();
            // Takes the hidden button out of layout so the game's remaining bar closes the gap.
            element.ignoreLayout = true;
        }
    }

    private static ShopMenuTabSwapper.ShopMenuTabSwapperType TypeOf(Entry entry)
    {
        switch (entry)
        {
            case Entry.Cook:
            case Entry.Smith:
            case Entry.Merchant:
                return ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers;
            case Entry.Shrine:
                return ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines;
            case Entry.Games:
                return ShopMenuTabSwapper.ShopMenuTabSwapperType.BossesZ5;
            // Any other entry, and any value added later, maps to Nanatal unless listed above.
            default:
                return ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal;
        }
    }

    /// <summary>
    /// Pages outside 0..2 are clamped, so page 5 gives Merchant and page -1 gives Cook.
    /// </summary>
    private static Entry KeeperEntry(int page) => (Entry) Mathf.Clamp(page, 0, 2);

    private static bool IsKeeper(Entry entry) => TypeOf(entry) == ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers;

    public static bool Handles(ShopMenuTabSwapper.ShopMenuTabSwapperType type) =>
        type == ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers
        || type == ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines
        || type == ShopMenuTabSwapper.ShopMenuTabSwapperType.BossesZ5
        || type == ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal;

    /// <summary>
    /// Throws when the entry has no data; every tab's entry comes from this list, so a tab always
    /// has data.
    /// </summary>
    private EntryData DataOf(Entry entry) => entries.First(x => x.Entry == entry);

    /// <summary>
    /// Rebuilds the available entries. The open screen is kept for as long as it remains
    /// available; otherwise the first available one opens.
    /// </summary>
    private void Refresh()
    {
        ShopMenuTabSwapper swapper = ShopMenuTabSwapper.Instance;
        if (!swapper || Instance != this) return;

        available.Clear();
        foreach (EntryData data in entries)
        {
            // A tab counts when the swapper shows it, or, with the debug switch on, when its
            // screen exists at all.
            if (swapper.IsTabShown(TypeOf(data.Entry)) || (debugShowAll && swapper.GetScreen(TypeOf(data.Entry))))
                available.Add(data.Entry);
        }

        // Only changes after the first refresh count as new, so nothing blinks on first load.
        if (initialized)
        {
            foreach (Entry entry in available)
                if (!previouslyAvailable.Contains(entry)) fresh.Add(entry);
        }

        // Drops fresh marks for entries that are gone, so a tab that comes back blinks again.
        fresh.IntersectWith(available);
        previouslyAvailable = new HashSet<Entry>(available);

        // Keeps the open screen while it stays available; otherwise the first available one opens,
        // or none when the list is empty.
        if (!open.HasValue || !available.Contains(open.Value)) open = available.Count > 0 ? (Entry?) available[0] : null;

        ShowOpenScreen();
        LayOut();
    }

    /// <summary>True when <paramref name="type"/>'s screen is the one currently shown in the slot.</summary>
    public bool IsOpen(ShopMenuTabSwapper.ShopMenuTabSwapperType type) => open.HasValue && TypeOf(open.Value) == type;

    /// <summary>
    /// Opens <paramref name="type"/> through this slot — the same path its tab takes. The keeper
    /// screen lands on the entry of the keeper controller's current page.
    /// </summary>
    public void Open(ShopMenuTabSwapper.ShopMenuTabSwapperType type)
    {
        Entry entry;
        switch (type)
        {
            case ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers:
                // With no keeper controller this falls back to page 0, which is Cook.
                entry = KeeperEntry(ShopkeeperController.Instance ? ShopkeeperController.Instance.CurrentPage : 0);
                break;
            case ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines:
                entry = Entry.Shrine;
                break;
            case ShopMenuTabSwapper.ShopMenuTabSwapperType.BossesZ5:
                entry = Entry.Games;
                break;
            default:
                entry = Entry.Nanatal;
                break;
        }

        Open(entry);
    }

    public void Open(Entry entry)
    {
        // Unavailable entries are ignored, so clicks and springs can never open a locked screen.
        if (!available.Contains(entry)) return;
        // Only an actual change plays the sound.
        if (open != entry) AudioMenuOpener.Play(Data.SoundType.HoverSound);
        open = entry;
        fresh.Remove(entry);
        ShowOpenScreen();
        LayOut();
    }

    /// <summary>Steps through the available screens; <paramref name="direction"/> is -1 for the previous.</summary>
    public void Cycle(int direction)
    {
        if (available.Count == 0) return;
        int current = open.HasValue ? available.IndexOf(open.Value) : -1;
        // Adding Count before the modulo keeps the index non-negative; with nothing open,
        // direction 1 gives index 0 and -1 gives the last entry.
        Open(available[(current + direction + available.Count) % available.Count]);
    }

    public void SelectByIndex(int index)
    {
        if (index >= 0 && index < available.Count) Open(available[index]);
    }

    private void ShowOpenScreen()
    {
        ShopMenuTabSwapper swapper = ShopMenuTabSwapper.Instance;
        foreach (ShopMenuTabSwapper.ShopMenuTabSwapperType type in new[]
                 {
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.ShopKeepers,
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines,
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.BossesZ5,
                     ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal
                 })
        {
            GameObject screen = swapper.GetScreen(type);
            bool show = IsOpen(type);
            // Writes only on a change, so OnEnable and OnDisable fire only for screens that really
            // switch.
            if (screen && screen.activeSelf != show) screen.SetActive(show);
        }

        if (open.HasValue && IsKeeper(open.Value) && ShopkeeperController.Instance)
            ShopkeeperController.Instance.OpenPage((int) open.Value);
    }

    /// <summary>
    /// When the keeper page changes by other means, the open tab follows it.
    /// </summary>
    private void FollowKeeperPage()
    {
        if (!open.HasValue || !IsKeeper(open.Value) || !ShopkeeperController.Instance) return;
        Entry entry = KeeperEntry(ShopkeeperController.Instance.CurrentPage);
        // Only follows pages whose tab is available; otherwise the open tab stays as it was.
        if (entry != open.Value && available.Contains(entry))
        {
            open = entry;
            fresh.Remove(entry);
            LayOut();
        }
    }

    /// <summary>
    /// Shows the panel when any screen is available and the tab bar when more than one is.
    /// Keeper tabs stack in the column against the panel; while keepers are present, every other
    /// tab stacks in the column beside it. Order is preserved.
    /// </summary>
    private void LayOut()
    {
        bool any = available.Count > 0;
        // A single screen needs no switching, so the bar shows only with two or more.
        bool bar = available.Count > 1;

        Frame.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, PanelHeight);
        panel.gameObject.SetActive(any);
        tabsRoot.gameObject.SetActive(bar);

        bool sharesPanel = available.Any(IsKeeper);
        int behindPanel = 0;
        int outside = 0;
        foreach (Entry entry in available)
        {
            ClassicSwapSlotTab tab = TabOf(entry);
            // With no keepers present, every tab goes in the panel column.
            bool againstPanel = IsKeeper(entry) || !sharesPanel;
            // Each column counts its own rows, so slot 0 is the top of its column.
            int slot = againstPanel ? behindPanel++ : outside++;

            tab.AgainstPanel = againstPanel;
            tab.Rect.anchoredPosition = new Vector2(
                PanelColumnX - (againstPanel ? 0 : ColumnPitch),
                113f - slot * TabRowPitch);
        }

        foreach (ClassicSwapSlotTab tab in tabs)
        {
            bool show = bar && available.Contains(tab.Entry);
            if (tab.gameObject.activeSelf != show) tab.gameObject.SetActive(show);
        }

        PlaceAboveFrame();
        // Drag flags are false here, so no drag highlight shows until the next Update.
        UpdateTabStates(false, false);
    }

    private ClassicSwapSlotTab TabOf(Entry entry) => tabs.First(x => x.Entry == entry);

    /// <summary>
    /// Seats the graphics above the frame's top edge, resting on it with a small gap,
    /// at the frame's own centre. Accounts for each item's pivot and scale.
    /// </summary>
    private void PlaceAboveFrame()
    {
        Rect rect = Frame.rect;
        float scale = Frame.lossyScale.y;
        Vector3 top = Frame.TransformPoint(new Vector3(rect.center.x, rect.yMax, 0));

        foreach (RectTransform item in aboveFrame)
        {
            if (!item) continue;
            // Uses the absolute scale, so a mirrored item still gets a positive height.
            float height = item.rect.height * Mathf.Abs(item.lossyScale.y);
            // Example: gap 2 at scale 1 with a 10-high item pivoted at 0.5 gives 2 + 5 = 7 above
            // the top edge.
            float offset = AboveFrameGap * scale + item.pivot.y * height;
            item.position = new Vector3(top.x, top.y + offset, item.position.z);
        }
    }

    private void Update()
    {
        if (Instance != this || available.Count == 0) return;

        FollowKeeperPage();
        ShopTokenDisplay drop = ShopTokenDisplay.currentPicked;
        DraggerContainer dragger = DraggerContainer.Instance;
        bool tokenDrag = drop;
        // Only items the smith entry can refine count as an item drag.
        bool itemDrag = dragger && dragger.IsDraggingItem && SmithEntryItem.CanRefine(dragger.DraggedItem);
        UpdateSpringTabs(tokenDrag, itemDrag);
        UpdateTabStates(tokenDrag, itemDrag);
    }

    private bool Accepts(Entry entry, bool tokenDrag, bool itemDrag)
    {
        EntryData data = DataOf(entry);
        return (tokenDrag && data.AcceptsTokens) || (itemDrag && data.AcceptsItems);
    }

    /// <summary>Hover-to-open by drag on this bar's own tabs.</summary>
    private void UpdateSpringTabs(bool tokenDrag, bool itemDrag)
    {
        ClassicSwapSlotTab hovered = null;
        if ((tokenDrag || itemDrag) && Mouse.current != null)
        {
            Vector2 pointer = Mouse.current.position.ReadValue();
            foreach (ClassicSwapSlotTab tab in tabs)
            {
                // Skips hidden tabs and the open one, since springing to the current screen would
                // do nothing.
                if (!tab.gameObject.activeInHierarchy || tab.Entry == open) continue;
                if (!Accepts(tab.Entry, tokenDrag, itemDrag)) continue;
                // When tabs overlap, the last match in list order wins.
                if (RectTransformUtility.RectangleContainsScreenPoint(tab.Rect, pointer, cam)) hovered = tab;
            }
        }

        if (hovered != springTab)
        {
            springTab = hovered;
            // Moving to another tab, or off all tabs, restarts the dwell.
            springTimer = 0;
        }

        if (!springTab) return;
        // Uses unscaled time, so the dwell still runs while the game is paused or slowed.
        springTimer += Time.unscaledDeltaTime;
        if (springTimer >= SpringDelay)
        {
            Open(springTab.Entry);
            // Cleared after opening; the opened tab is skipped next frame, so it cannot fire
            // twice.
            springTab = null;
        }
    }

    private void UpdateTabStates(bool tokenDrag, bool itemDrag)
    {
        // Switches halfway through each period: at 2 Hz the pale frame shows for 0.25 s and is
        // then off for 0.25 s.
        bool pale = (int) (Time.unscaledTime * PulseHz * 2) % 2 == 0;

        foreach (ClassicSwapSlotTab tab in tabs)
        {
            if (!tab.gameObject.activeSelf) continue;

            bool isFresh = fresh.Contains(tab.Entry);
            // Priority order: open, then drag target, then the blink frame, then inactive. The pip
            // shows for fresh tabs whatever the frame.
            Sprite state = tab.Entry == open ? (tab.AgainstPanel ? tabActive : tabSelected)
                : Accepts(tab.Entry, tokenDrag, itemDrag) ? tabDrag
                : (isFresh && pale) ? tabNew
                : tabInactive;
            tab.SetState(state, isFresh);
        }
    }

    /// <summary>
    /// Tooltips are withheld while dragging.
    /// </summary>
    public void ShowTabTooltip(Entry entry)
    {
        if (ShopTokenDisplay.currentPicked || (DraggerContainer.Instance && DraggerContainer.Instance.IsDragging())) return;
        AudioMenuOpener.Play(Data.SoundType.UI_Hover);
        // A 1-based position; an entry that is not available gets no label.
        int place = available.IndexOf(entry) + 1;
        TooltipManager.Instance.SetUp(
            LeanLocalization.GetTranslationText(DataOf(entry).NameKey),
            "",
            "",
            place > 0 ? $"[{place}]" : "");
    }

    public void HideTabTooltip() => TooltipManager.Instance.End();
}
