using System;
using System.Collections.Generic;
using Data;
using Lean.Localization;
using Synergies;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.UIElements;

// Classic shop's synergy + token columns, rendered as UI Toolkit on their own UIDocument
// above the old uGUI panel (which stays in the scene, hidden, as the drop data target).
//
// Token dragging drives ShopTokenDisplay's pointer handlers directly: the press picks the
// token, and the release drops it through the uGUI drop handlers under the pointer. Owning
// the pointer here also keeps the press from reaching the panel behind the overlay.
//
// Controller navigation goes through proxy Selectables on proxyParent, a full-canvas
// RectTransform with nothing under it (the overlay is the menu): each is placed onto its
// column row every frame. The token rows are the hidden ShopTokenDisplay sprites themselves.
//
// LeanLocalization keys: Synergies Tokens

[RequireComponent(typeof(UIDocument))]
public class ClassicShopColumns : MonoBehaviour
{
    /// <summary>
    /// Synergies are turned off for this game mode whatever the inspector toggle says.
    /// </summary>
    private bool ShowSynergies => showSynergies && WickedSaveManager.CurrentGameMode != "JKJK";

    /// <summary>Off where the mode has no synergies (Duels): only the token column is shown.</summary>
    [Tooltip("Off where the mode has no synergies (Duels): only the token column is shown")]
    [SerializeField] private bool showSynergies = true;

    /// <summary>The old column fits this many synergy rows above the bottom edge.</summary>
    [Tooltip("The old column fits this many synergy rows above the bottom edge")]
    [SerializeField] private int maxSynergyRows = 12;

    [Header("Controller navigation")]
    /// <summary>Empty full-canvas RectTransform that holds the synergy row stand-ins.</summary>
    [Tooltip("Empty full-canvas RectTransform that holds the synergy row stand-ins")]
    [SerializeField] private RectTransform proxyParent;

    /// <summary>Their Left leads into the top synergy row, unless it already leads to something shown.</summary>
    [Tooltip("Their Left leads into the top synergy row, unless it already leads to something shown")]
    [SerializeField] private List<Selectable> synergyEntrances = new();

    /// <summary>Where the bottom synergy row leads down.</summary>
    [Tooltip("Where the bottom synergy row leads down")]
    [SerializeField] private Selectable synergyExit;

    /// <summary>Where every synergy row leads right (their Left is the screen edge).</summary>
    [Tooltip("Where every synergy row leads right (their Left is the screen edge)")]
    [SerializeField] private Selectable synergySideExit;

    /// <summary>Their Right leads into the top token row, unless it already leads to something shown.</summary>
    [Tooltip("Their Right leads into the top token row, unless it already leads to something shown")]
    [SerializeField] private List<Selectable> tokenEntrances = new();

    /// <summary>Where the token rows lead right, and down from the bottom row.</summary>
    [Tooltip("Where the token rows lead right, and down from the bottom row")]
    [SerializeField] private Selectable tokenExitRight;

    /// <summary>Where the token rows lead left.</summary>
    [SerializeField] private Selectable tokenExitLeft;

    private const string SynInactive = "jk-syn--inactive";
    private const string TokHeld = "jk-tok--held";
    private const string TokFocus = "jk-tok--focus";

    private const int IconSize = 22;

    private const int GlintStripCount = 11;
    private const int GlintWidth = 3;
    private const float GlintPeriod = 3.5f;
    private const float GlintDuration = 0.45f;
    private const float GlintStagger = 0.35f;

    private static readonly string[] PipTiers =
        { "jk-pip--off", "jk-pip--low", "jk-pip--mid", "jk-pip--max" };

    // Tint of the held token's icon.
    private static readonly Color HeldGrey = new(0.45f, 0.45f, 0.45f);

    private const float TooltipGap = 4f;
    private readonly List<SynergyRow> synergyRows = new();
    private readonly List<TokenRow> tokenRows = new();
    private readonly List<(SynergyData synergy, int amount)> synergyEntries = new();
    private readonly List<(SynergyData synergy, int amount)> tokenEntries = new();
    private readonly List<RaycastResult> raycastResults = new();

    // Deferred full recount (see OnSynergyChanged).
    private int recountAfterFrame = -1;
    private VisualElement panelRoot;
    private VisualElement synergyRoot;
    private VisualElement tokenRoot;
    private Label synergyTitle;
    private Label tokenTitle;
    private object hovered;

    private bool dragging;
    private ShopTokenDisplay held;
    private SynergyData heldSynergy;
    private int heldButton;
    private VisualElement captured;
    private int capturedPointerId;
    private PointerEventData dragData;

    private readonly List<ClassicSynergyRowProxy> synergyProxies = new();
    private readonly List<Selectable> synergyColumn = new();
    private readonly List<Selectable> tokenColumn = new();

    private readonly List<GameObject> dragHovered = new();
    private readonly List<GameObject> hoverChain = new();

    // Each entrance's side partner, saved on its first pass.
    private readonly Dictionary<(Selectable entrance, MoveDirection direction), Selectable> entranceLinks = new();

    private bool recounting;
    // The column titles' own tooltip proxies, placed like the rows each LateUpdate.
    private ClassicSynergyRowProxy synergyTitleProxy;
    private ClassicSynergyRowProxy tokenTitleProxy;

    // The last selection outside the overlay, restored when the overlay takes selection.
    private GameObject lastUguiSelection;
    private GameObject lastFocused;

    private SynergyData lastPicked;

    // A selection cleared while the mouse is active is restored once it no longer is.
    private bool restorePending;

    private static SynergyData PickedSynergy => ShopTokenDisplay.currentPicked ? ShopTokenDisplay.currentPicked.Data : null;
    

    private void OnEnable()
    {
        panelRoot = GetComponent<UIDocument>().rootVisualElement;
        ClassicThinFont.Apply(panelRoot);
        synergyRoot = panelRoot.Q<VisualElement>("synergy-rows");
        tokenRoot = panelRoot.Q<VisualElement>("token-rows");
        synergyTitle = panelRoot.Q<Label>("synergy-title");
        tokenTitle = panelRoot.Q<Label>("token-title");

        synergyTitle.text = LeanLocalization.GetTranslationText("Synergies").ToUpperInvariant();
        tokenTitle.text = LeanLocalization.GetTranslationText("Tokens").ToUpperInvariant();
        RegisterTitleHover(synergyTitle);
        RegisterTitleHover(tokenTitle);

        synergyRows.Clear();
        tokenRows.Clear();
        synergyRoot.Clear();
        tokenRoot.Clear();
        hovered = null;

        var mode = ShowSynergies ? DisplayStyle.Flex : DisplayStyle.None;
        synergyTitle.style.display = mode;
        synergyRoot.style.display = mode;

        SynergyManager.OnSynergyChanged += OnSynergyChanged;
        // Only subscribes if ShopData exists now; if it appears later, token changes still reach
        // Refresh through synergy changes only.
        if (ShopData.Instance) ShopData.Instance.OnTokensChange += Refresh;
        Refresh();
    }

    private void OnDisable()
    {
        // A drag still running when the object is disabled is ended without a drop, so the pick
        // and the capture are cleared.
        if (dragging) EndDrag(false);
        SynergyManager.OnSynergyChanged -= OnSynergyChanged;
        if (ShopData.Instance) ShopData.Instance.OnTokensChange -= Refresh;
    }

    private void Start()
    {
        if (SynergyManager.Instance) SynergyManager.Instance.UpdateSynergies();
    }

    private void OnSynergyChanged(SynergyData synergy, int amount)
    {
        Refresh();
        // One full recount a frame later totals everything that changed this frame.
        // Changes raised by that recount itself schedule none.
        if (!recounting) recountAfterFrame = Time.frameCount;
    }

    private void RecountIfPending()
    {
        // Waits until at least one frame after the last change, so every change raised in that
        // frame is folded into a single recount.
        if (recountAfterFrame < 0 || Time.frameCount <= recountAfterFrame || !SynergyManager.Instance) return;
        recountAfterFrame = -1;
        // The flag stops the changes raised by this recount from scheduling another one through
        // OnSynergyChanged.
        recounting = true;
        SynergyManager.Instance.UpdateSynergies();
        recounting = false;
    }

    /// <summary>Rebinds the columns' contents from the current synergies and tokens.</summary>
    public void Refresh()
    {
        // Refresh can be raised before OnEnable has found the roots.
        if (synergyRoot == null) return;

        BuildEntries();

        while (synergyRows.Count < synergyEntries.Count) synergyRows.Add(CreateSynergyRow());
        for (var i = 0; i < synergyRows.Count; i++)
        {
            var used = i < synergyEntries.Count;
            synergyRows[i].Root.style.display = used ? DisplayStyle.Flex : DisplayStyle.None;
            if (used) Bind(synergyRows[i], synergyEntries[i]);
        }

        while (tokenRows.Count < tokenEntries.Count) tokenRows.Add(CreateTokenRow());
        for (var i = 0; i < tokenRows.Count; i++)
        {
            var used = i < tokenEntries.Count;
            tokenRows[i].Root.style.display = used ? DisplayStyle.Flex : DisplayStyle.None;
            if (used) Bind(tokenRows[i], tokenEntries[i]);
        }

        if (hovered != null && !dragging)
        {
            if (IsShown(hovered)) ShowTooltip(hovered);
            else
            {
                // The hovered row just disappeared, so its leave will not fire. Saying
                // nothing else now would park the tooltip over the panel it left.
                hovered = null;
                TooltipManager.Instance?.End();
            }
        }
    }

    /// <summary>Rows beyond the current counts are pooled and display:none.</summary>
    private bool IsShown(object row) => row switch
    {
        SynergyRow s => synergyRows.IndexOf(s) < synergyEntries.Count,
        TokenRow t => tokenRows.IndexOf(t) < tokenEntries.Count,
        Label => true,
        _ => false,
    };

    /// <summary>Synergies sorted by amount then name, and tokens merged per synergy.</summary>
    private void BuildEntries()
    {
        synergyEntries.Clear();
        if (ShowSynergies && SynergyManager.Instance)
        {
            foreach (var entry in SynergyManager.Instance.SynergiesToAmount)
            {
                if (entry.Key) synergyEntries.Add((entry.Key, entry.Value));
            }
        }

        synergyEntries.Sort(
            (a, b) =>
            {
                // Highest amount first, then by name with an ordinal compare so the order is
                // stable and ignores culture.
                var byAmount = b.amount.CompareTo(a.amount);
                return byAmount != 0 ? byAmount : string.CompareOrdinal(a.synergy.Name, b.synergy.Name);
            });
        // Anything past maxSynergyRows is dropped after sorting, so the lowest amounts are the
        // ones cut.
        if (synergyEntries.Count > maxSynergyRows) synergyEntries.RemoveRange(maxSynergyRows, synergyEntries.Count - maxSynergyRows);

        tokenEntries.Clear();
        if (ShopData.Instance)
        {
            foreach (var entry in ShopData.Instance.GetTokens())
            {
                var synergy = entry.Item1;
                var amount = entry.Item2;
                // Null synergies and zero or negative amounts get no row.
                if (synergy && amount > 0)
                {
                    // The same synergy can appear in several token entries; their amounts are
                    // summed into one row.
                    var existing = tokenEntries.FindIndex(e => e.synergy == synergy);
                    if (existing < 0) tokenEntries.Add((synergy, amount));
                    else tokenEntries[existing] = (synergy, tokenEntries[existing].amount + amount);
                }
            }
        }
    }

    private SynergyRow CreateSynergyRow()
    {
        var row = new SynergyRow();
        row.Root = Make(synergyRoot, PickingMode.Position, "jk-syn");
        row.Icon = Make(row.Root, PickingMode.Ignore, "jk-syn__icon");
        row.Shade = Make(row.Root, PickingMode.Ignore, "jk-syn__shade");
        for (var i = 0; i < 4; i++)
            row.Pips[i] = Make(row.Root, PickingMode.Ignore, "jk-pip", $"jk-pip--{i}");
        row.Root.RegisterCallback<PointerEnterEvent>(_ => OnRowEnter(row));
        row.Root.RegisterCallback<PointerLeaveEvent>(_ => OnRowLeave(row));
        return row;
    }

    private TokenRow CreateTokenRow()
    {
        var row = new TokenRow();
        row.Root = Make(tokenRoot, PickingMode.Position, "jk-tok");
        var lift = Make(row.Root, PickingMode.Ignore, "jk-tok__lift");
        row.Icon = Make(lift, PickingMode.Ignore, "jk-tok__icon");
        row.Sprites.Add(row.Icon);
        row.Glint = Make(lift, PickingMode.Ignore, "jk-tok__glint");
        for (var i = 0; i < GlintStripCount; i++)
        {
            // Each strip sits two pixels lower than the last; its fill counters that
            // offset, so the sprite inside stays in place.
            var strip = Make(row.Glint, PickingMode.Ignore, "jk-tok__glint-strip");
            strip.style.top = i * 2;
            var fill = Make(strip, PickingMode.Ignore, "jk-tok__glint-fill");
            fill.style.top = -i * 2;
            row.GlintStrips[i] = strip;
            row.GlintFills[i] = fill;
            row.Sprites.Add(fill);
        }
        row.Count = new Label { pickingMode = PickingMode.Ignore };
        row.Count.AddToClassList("jk-tok__count");
        lift.Add(row.Count);
        row.Root.RegisterCallback<PointerEnterEvent>(_ => OnRowEnter(row));
        row.Root.RegisterCallback<PointerLeaveEvent>(_ => OnRowLeave(row));
        row.Root.RegisterCallback<PointerDownEvent>(e => OnTokenPointerDown(e, row));
        return row;
    }

    private static VisualElement Make(VisualElement parent, PickingMode picking, params string[] classes)
    {
        var element = new VisualElement { pickingMode = picking };
        foreach (var c in classes) element.AddToClassList(c);
        parent.Add(element);
        return element;
    }

    private void Bind(SynergyRow row, (SynergyData synergy, int amount) entry)
    {
        row.Synergy = entry.synergy;
        row.Amount = entry.amount;

        // A synergy with no amount shows as inactive.
        row.Root.EnableInClassList(SynInactive, entry.amount == 0);

        var sprite = new StyleBackground(entry.synergy.Sprite);
        row.Icon.style.backgroundImage = sprite;
        row.Shade.style.backgroundImage = sprite;
        row.Icon.style.unityBackgroundImageTintColor = entry.synergy.Color;

        var lit = Mathf.Min(entry.amount, 4);
        // Lit pips take low, mid or max by amount; the rest are off.
        var tier = entry.amount <= 1 ? 1 : entry.amount >= 4 ? 3 : 2;
        for (var i = 0; i < 4; i++)
        {
            // Every tier class is removed first, because a pooled row may still carry the tier
            // from its previous synergy.
            foreach (var c in PipTiers) row.Pips[i].RemoveFromClassList(c);
            row.Pips[i].AddToClassList(i < lit ? PipTiers[tier] : PipTiers[0]);
        }
    }

    private void Bind(TokenRow row, (SynergyData synergy, int amount) entry)
    {
        row.Synergy = entry.synergy;
        row.Tokens = entry.amount;

        row.Count.text = entry.amount.ToString();
        var sprite = new StyleBackground(entry.synergy.Sprite);
        foreach (var s in row.Sprites) s.style.backgroundImage = sprite;

        ApplyHeld(row);
    }

    /// <summary>Reapplies the held look to every token row.</summary>
    private void ApplyHeld()
    {
        foreach (var row in tokenRows) ApplyHeld(row);
    }

    /// <summary>
    /// While dragging the held row is the one recorded at press time; otherwise it follows
    /// whichever token is currently picked. Rows with no synergy are never held.
    /// </summary>
    private bool IsHeld(TokenRow row) => row.Synergy ? dragging ? row.Synergy == heldSynergy : row.Synergy == PickedSynergy : false;

    private void ApplyHeld(TokenRow row)
    {
        var held = IsHeld(row);
        row.Root.EnableInClassList(TokHeld, held);

        // The held token's icon is greyed; the others take their synergy's colour.
        row.Icon.style.unityBackgroundImageTintColor = held ? HeldGrey
            : row.Synergy ? row.Synergy.Color : Color.white;
    }

    private void UpdateGlints()
    {
        var now = Time.unscaledTime;
        for (var i = 0; i < tokenRows.Count; i++)
        {
            var row = tokenRows[i];
            // Held rows and pooled rows past the token count are pinned at the full period, which
            // is never below GlintDuration, so their glint stays hidden.
            var elapsed = i < tokenEntries.Count && !IsHeld(row) ? Mathf.Repeat(now - i * GlintStagger, GlintPeriod) : GlintPeriod;
            var visible = elapsed < GlintDuration;
            if (visible != row.GlintOn)
            {
                row.GlintOn = visible;
                row.Glint.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
            }
            if (!visible) continue;

            const int travelSteps = 35;
            // Steps run from -13 upward in 35 even steps over GlintDuration; e.g. halfway through
            // (elapsed 0.225) the step is -13 + 17 = 4.
            var step = -13 + Mathf.FloorToInt(elapsed / GlintDuration * travelSteps);
            for (var j = 0; j < GlintStripCount; j++)
            {
                // Strip j sits GlintStripCount - 1 - j pixels further right than the last strip,
                // so the eleven strips slant; the fill moves by -x to keep the sprite still.
                var x = step + (GlintStripCount - 1 - j);
                row.GlintStrips[j].style.left = x;
                row.GlintFills[j].style.left = -x;
            }
        }
    }

    private void OnRowEnter(object row)
    {
        hovered = row;
        // During a drag the row is still recorded as hovered, but no tooltip or sound is shown
        // until the drag ends.
        if (dragging) return;
        AudioMenuOpener.Play(SoundType.HOVER);
        ShowTooltip(row);
    }

    private void OnRowLeave(object row)
    {
        // Only clears the hover if it still belongs to this row, since the enter for the next row
        // can arrive before this leave.
        if (hovered == row) hovered = null;
        if (!dragging) TooltipManager.Instance?.End();
    }

    /// <summary>Anchors the tooltip beside the hovered column, converted from panel to screen space.</summary>
    private void ShowTooltip(object row)
    {
        var tooltip = TooltipManager.Instance;
        if (!tooltip) return;
        var panelWidth = panelRoot.worldBound.width;
        // A panel with no layout yet has zero width, which would divide by zero below.
        if (panelWidth <= 0f) return;

        if (row is SynergyRow synergy)
        {
            tooltip.SetUpSynergy(synergy.Synergy, synergy.Amount);
            // Panel x is scaled to screen x by the panel's width; e.g. xMax 200 + gap 4 on a
            // 1000-wide panel on a 1920 screen gives 391.68.
            tooltip.AnchorLeftEdgeToScreenX((synergyRoot.worldBound.xMax + TooltipGap) / panelWidth * Screen.width);
        }
        else if (row is TokenRow token)
        {
            tooltip.SetUpTokenRework(token.Synergy, token.Tokens);
            tooltip.AnchorRightEdgeToScreenX((tokenRoot.worldBound.xMin - TooltipGap) / panelWidth * Screen.width);
        }
        else if (row == synergyTitle)
        {
            tooltip.SetUpUsingKeyRaw("synergiesfasttooltip");
            tooltip.AnchorLeftEdgeToScreenX((synergyTitle.worldBound.xMax + TooltipGap) / panelWidth * Screen.width);
        }
        else if (row == tokenTitle)
        {
            tooltip.SetUpUsingKeyRaw("tokensfasttooltip");
            tooltip.AnchorRightEdgeToScreenX((tokenTitle.worldBound.xMin - TooltipGap) / panelWidth * Screen.width);
        }
    }

    // Titles show their column's tooltip on hover; a press closes it.
    private void RegisterTitleHover(Label title)
    {
        title.RegisterCallback<PointerEnterEvent>(_ => OnRowEnter(title));
        title.RegisterCallback<PointerLeaveEvent>(_ => OnRowLeave(title));
        title.RegisterCallback<PointerDownEvent>(_ =>
        {
            if (hovered == (object)title) hovered = null;
            TooltipManager.Instance?.End();
        });
    }

    private void LateUpdate()
    {
        KeepSelectionInUgui();

        if (!proxyParent || synergyRoot == null) return;
        // Before the first layout the width can be NaN or zero, and placing proxies would divide
        // by it.
        if (float.IsNaN(panelRoot.worldBound.width) || panelRoot.worldBound.width <= 0f) return;

        var canvas = proxyParent.GetComponentInParent<Canvas>().rootCanvas;

        synergyColumn.Clear();
        for (var i = 0; i < synergyEntries.Count; i++)
        {
            // Proxies are created one index at a time as entries grow and are never destroyed;
            // extras are deactivated below.
            if (i == synergyProxies.Count) synergyProxies.Add(CreateProxy(i));
            var proxy = synergyProxies[i];
            proxy.gameObject.SetActive(true);

            // The proxy carries the row's synergy and amount for its tooltip.
            proxy.Synergy = synergyRows[i].Synergy;
            proxy.Amount = synergyRows[i].Amount;

            PlaceOnRow(proxy.transform, synergyRows[i].Root, canvas);
            synergyColumn.Add(proxy.GetComponent<Selectable>());
        }

        for (var i = synergyEntries.Count; i < synergyProxies.Count; i++)
            synergyProxies[i].gameObject.SetActive(false);

        // The token rows are the hidden ShopTokenDisplay selectables, placed over the overlay's rows.
        tokenColumn.Clear();
        var panel = ShopTokenPanel.Instance;
        // Token rows with no ShopTokenDisplay get no selectable, so tokenColumn can be shorter
        // than tokenEntries and index i no longer lines up with a row.
        for (var i = 0; i < tokenEntries.Count && panel; i++)
        {
            var synergyDisplay = panel.GetTokenDisplay(tokenRows[i].Synergy);
            if (synergyDisplay && synergyDisplay.TryGetComponent<Selectable>(out var selectable))
            {
                PlaceOnRow(synergyDisplay.transform, tokenRows[i].Root, canvas);
                tokenColumn.Add(selectable);
            }
        }

        if (ShowSynergies)
        {
            if (synergyTitleProxy == null) synergyTitleProxy = CreateTitleProxy("Synergy Title", synergyTitle);
            PlaceOnRow(synergyTitleProxy.transform, synergyTitle, canvas);
            var synergyTitleSelectable = synergyTitleProxy.GetComponent<Selectable>();
            Chain(synergyColumn, synergyTitleSelectable, null, synergySideExit, synergyExit);
            // With no synergy rows, Down from the title goes straight to the column exit.
            SetNavigation(synergyTitleSelectable, null, synergyColumn.Count > 0 ? synergyColumn[0] : synergyExit, null, synergySideExit);
            // With no synergy rows, the entrances lead to the title instead.
            LeadInto(synergyEntrances, MoveDirection.Left, synergyColumn.Count > 0 ? synergyColumn[0] : synergyTitleSelectable);
        }

        if (tokenTitleProxy == null) tokenTitleProxy = CreateTitleProxy("Token Title", tokenTitle);
        PlaceOnRow(tokenTitleProxy.transform, tokenTitle, canvas);
        var tokenTitleSelectable = tokenTitleProxy.GetComponent<Selectable>();
        Chain(tokenColumn, tokenTitleSelectable, tokenExitLeft, tokenExitRight, tokenExitRight);

        // The token column is always shown, so its title and rows are always chained.
        SetNavigation(tokenTitleSelectable, null, tokenColumn.Count > 0 ? tokenColumn[0] : tokenExitRight, tokenExitLeft, tokenExitRight);
        LeadInto(tokenEntrances, MoveDirection.Right, tokenColumn.Count > 0 ? tokenColumn[0] : tokenTitleSelectable);

        // A token row shows focus while its sprite holds a controller selection.
        var currentSelection = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        var controllerLive = !InputManager.IsLastDeviceMouse;
        GameObject focusedToken = null;
        for (var i = 0; i < tokenRows.Count; i++)
        {
            // Focus is drawn only for controller input; under the mouse a lingering selection
            // shows no focus.
            var focused = controllerLive && i < tokenColumn.Count && currentSelection == tokenColumn[i].gameObject;
            tokenRows[i].Root.EnableInClassList(TokFocus, focused);
            if (focused) focusedToken = currentSelection;
        }

        // The hover sound plays only when focus moves to a different token, not again on every
        // frame it stays.
        if (focusedToken && focusedToken != lastFocused) AudioMenuOpener.Play(SoundType.HOVER);
        lastFocused = focusedToken;

        var picked = PickedSynergy;
        // The pick can change outside this class, so the held look is refreshed whenever the
        // picked synergy differs from the last frame.
        if (picked != lastPicked)
        {
            lastPicked = picked;
            ApplyHeld();
        }
    }

    /// <summary>A titled column is always there; its proxy shows the column's own tooltip.</summary>
    private ClassicSynergyRowProxy CreateTitleProxy(string name, Label title)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(proxyParent, false);
        go.AddComponent<Selectable>().transition = Selectable.Transition.None;
        var proxy = go.AddComponent<ClassicSynergyRowProxy>();
        // The title proxy shows the column's own tooltip instead of a synergy.
        proxy.ShowOverride = () => ShowTooltip(title);
        return proxy;
    }

    private ClassicSynergyRowProxy CreateProxy(int index)
    {
        var go = new GameObject($"Synergy Row {index}", typeof(RectTransform));
        go.transform.SetParent(proxyParent, false);

        // No transition: the overlay row draws the focus.
        go.AddComponent<Selectable>().transition = Selectable.Transition.None;
        return go.AddComponent<ClassicSynergyRowProxy>();
    }

    /// <summary>
    /// Moves a stand-in onto a row's centre, converting from panel to screen to canvas space.
    /// The stand-in keeps its own depth.
    /// </summary>
    private void PlaceOnRow(Transform target, VisualElement row, Canvas canvas)
    {
        var overlay = panelRoot.worldBound;
        var rowCenter = row.worldBound.center;
        var screenPoint = new Vector2(
            rowCenter.x / overlay.width * Screen.width,
            (1f - rowCenter.y / overlay.height) * Screen.height);

        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)canvas.transform, screenPoint, canvas.worldCamera, out var position)) return;

        position.z = target.position.z;
        if (target.position != position) target.position = position;
    }

    private static void Chain(List<Selectable> column, Selectable top, Selectable left, Selectable right, Selectable downExit)
    {
        for (var i = 0; i < column.Count; i++)
            SetNavigation(column[i],
                i > 0 ? column[i - 1] : top,
                i < column.Count - 1 ? column[i + 1] : downExit,
                left, right);
    }

    /// <summary>Navigation is a struct: read, change, write back, and skip the write when nothing changed.</summary>
    private static void SetNavigation(Selectable selectable, Selectable up, Selectable down, Selectable left, Selectable right)
    {
        var navigation = selectable.navigation;
        // Navigation is a struct, so it is copied, changed and written back; an unchanged struct
        // is not written again.
        if (navigation.mode == Navigation.Mode.Explicit &&
            navigation.selectOnUp == up && navigation.selectOnDown == down &&
            navigation.selectOnLeft == left && navigation.selectOnRight == right) return;

        navigation.mode = Navigation.Mode.Explicit;
        navigation.selectOnUp = up;
        navigation.selectOnDown = down;
        navigation.selectOnLeft = left;
        navigation.selectOnRight = right;
        selectable.navigation = navigation;
    }

    /// <summary>
    /// Points each entrance's side at the column top, unless the partner it had on its first pass
    /// (saved in `entranceLinks`, and never a column row) is still shown.
    /// </summary>
    private void LeadInto(List<Selectable> entrances, MoveDirection direction, Selectable top)
    {
        foreach (var entrance in entrances)
        {
            if (!entrance) continue;
            var navigation = entrance.navigation;

            var current = direction == MoveDirection.Left ? navigation.selectOnLeft : navigation.selectOnRight;

            // The partner is saved once per entrance and direction, before this method has rewired
            // it; a column row is never saved, so the column cannot become its own fallback.
            if (!entranceLinks.TryGetValue((entrance, direction), out var partner)) entranceLinks[(entrance, direction)] = partner = current && !IsColumnRow(current) ? current : null;

            // Falls back to the column top whenever the saved partner is missing or inactive, and
            // returns to the partner once it is shown again.
            var target = partner && partner.gameObject.activeInHierarchy ? partner : top;
            // Skipping an unchanged link avoids writing the navigation struct every frame.
            if (current == target) continue;

            if (direction == MoveDirection.Left) navigation.selectOnLeft = target;
            else navigation.selectOnRight = target;
            entrance.navigation = navigation;
        }
    }

    /// <summary>The column's own rows, which the save must never mistake for a partner.</summary>
    private static bool IsColumnRow(Selectable selectable)
    {
        // Token rows are ShopTokenDisplay sprites and synergy rows are proxies; either one counts
        // as a column row.
        return selectable.GetComponent<ShopTokenDisplay>() || selectable.GetComponent<ClassicSynergyRowProxy>();
    }

    /// <summary>
    /// Keeps EventSystem selection off the overlay (told apart from uGUI by its PanelEventHandler):
    /// with the mouse active it is cleared and restored later, otherwise the last uGUI selection comes back.
    /// </summary>
    private void KeepSelectionInUgui()
    {
        var eventSystem = EventSystem.current;
        if (!eventSystem) return;

        var selection = eventSystem.currentSelectedGameObject;

        if (!selection)
        {
            // A selection cleared under the mouse comes back once the mouse is no longer active.
            if (restorePending && !InputManager.IsMouseActive)
            {
                restorePending = false;
                if (lastUguiSelection && lastUguiSelection.activeInHierarchy) eventSystem.SetSelectedGameObject(lastUguiSelection);
            }
            return;
        }

        // Only the overlay's selectables carry a PanelEventHandler; any other selection is uGUI
        // and is remembered for later restore.
        if (!selection.GetComponent<PanelEventHandler>())
        {
            lastUguiSelection = selection;
            restorePending = false;
            return;
        }

        // Under the mouse the selection is cleared and a restore is deferred until the mouse is no
        // longer active; with a controller the last uGUI selection comes back at once, or nothing
        // if it is gone.
        if (InputManager.IsMouseActive)
        {
            restorePending = true;
            eventSystem.SetSelectedGameObject(null);
        }
        else eventSystem.SetSelectedGameObject(lastUguiSelection && lastUguiSelection.activeInHierarchy ? lastUguiSelection : null);
    }

    private void OnTokenPointerDown(PointerDownEvent e, TokenRow row)
    {
        if (dragging || (e.button != 0 && e.button != 1)) return;
        if (EventSystem.current == null) return;

        var panel = ShopTokenPanel.Instance;
        var display = panel ? panel.GetTokenDisplay(row.Synergy) : null;
        if (!display)
        {
            // The token sprites in the hidden uGUI panel are what get dragged, so without one no
            // drag can start.
            Debug.LogWarning($"ClassicShopColumns: no ShopTokenDisplay for {row.Synergy.Name}. The classic Token Container must stay active (hidden) in the scene.");
            return;
        }

        dragData = new PointerEventData(EventSystem.current)
        {
            button = e.button == 1 ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
            position = PointerScreenPosition(),
            pointerPress = display.gameObject,
            pointerDrag = display.gameObject,
            dragging = true,
        };

        // Runs the uGUI press on the hidden sprite; the drag only starts if that press actually
        // made it the picked token, otherwise the row ignores the click.
        display.OnPointerDown(dragData);
        // Stopping propagation keeps the press from reaching the uGUI panel behind the overlay.
        if (ShopTokenDisplay.currentPicked != display) return;

        dragging = true;
        held = display;
        heldSynergy = row.Synergy;
        heldButton = e.button;
        captured = row.Root;
        capturedPointerId = e.pointerId;
        // Capturing the pointer keeps move and release events on this row even when the cursor
        // leaves the overlay.
        PointerCaptureHelper.CapturePointer(captured, capturedPointerId);
        e.StopPropagation();

        TooltipManager.Instance?.End();
        ApplyHeld();
    }

    private void Update()
    {
        RecountIfPending();
        UpdateGlints();

        if (!dragging) return;

        // Lost anyway (scene change, object removed): end the drag without a drop.
        if (!held || ShopTokenDisplay.currentPicked != held)
        {
            EndDrag(false);
            return;
        }

        dragData.position = PointerScreenPosition();
        var target = RaycastUnderPanel();
        UpdateDragHover(target);

        // The release is polled from the Input System because the pointer may be over uGUI, where
        // the panel sends no pointer-up; no mouse counts as released.
        if (!IsHeldButtonPressed()) EndDrag(true, target);
    }

    private void EndDrag(bool drop, GameObject target = null)
    {
        var display = held;
        dragging = false;
        held = null;
        heldSynergy = null;

        // The capture is released only if this element still holds it for the same pointer, which
        // keeps a second release from throwing or hitting another pointer.
        if (captured != null && PointerCaptureHelper.HasPointerCapture(captured, capturedPointerId))
            PointerCaptureHelper.ReleasePointer(captured, capturedPointerId);
        captured = null;

        // Routes the release through the old pointer flow. A vanished sprite cannot
        // release that way, so the pick is cleared by hand instead.
        if (display) display.OnPointerUp(dragData);
        else ClearOrphanedPick();

        // A drop needs both a live sprite and a uGUI target under the pointer; ending the drag on
        // disable or loss passes no drop.
        if (drop && display && target)
            ExecuteEvents.ExecuteHierarchy(target, dragData, ExecuteEvents.dropHandler);

        UpdateDragHover(null);
        ApplyHeld();
    }

    private static void ClearOrphanedPick()
    {
        ShopTokenDisplay.currentPicked = null;
        ParticleBoxManager.TargetToken = null;
        if (ParticleBoxManager.Instance) ParticleBoxManager.Instance.DeactivateTriggers();
        if (DraggerContainer.Instance) DraggerContainer.Instance.End();
    }

    private GameObject RaycastUnderPanel()
    {
        raycastResults.Clear();
        EventSystem.current.RaycastAll(dragData, raycastResults);

        foreach (var entry in raycastResults)
        {
            // Hits on the UI Toolkit panel are skipped so the overlay never takes the drop; the
            // drop goes to the uGUI object beneath.
            if (entry.module is PanelRaycaster) continue;
            // The dragged image under the cursor lives in DraggerContainer and would otherwise
            // block every target.
            if (DraggerContainer.Instance && entry.gameObject.transform.IsChildOf(DraggerContainer.Instance.transform)) continue;

            // Drop handlers read pointerCurrentRaycast, so it is set to the hit that was chosen,
            // or cleared when nothing was hit.
            dragData.pointerCurrentRaycast = entry;
            return entry.gameObject;
        }

        dragData.pointerCurrentRaycast = default;
        return null;
    }

    private void UpdateDragHover(GameObject target)
    {
        hoverChain.Clear();
        // Enter and exit are sent along the whole parent chain of the target, as uGUI hover does,
        // so parents keep their hover state while the pointer is over a child.
        for (var t = target ? target.transform : null; t; t = t.parent) hoverChain.Add(t.gameObject);

        foreach (var old in dragHovered)
        {
            // Exits go out before enters; objects destroyed since the last frame are skipped.
            if (old && !hoverChain.Contains(old))
                ExecuteEvents.Execute(old, dragData, ExecuteEvents.pointerExitHandler);
        }
        foreach (var now in hoverChain)
        {
            if (!dragHovered.Contains(now))
                ExecuteEvents.Execute(now, dragData, ExecuteEvents.pointerEnterHandler);
        }

        dragHovered.Clear();
        dragHovered.AddRange(hoverChain);
        dragData.pointerEnter = target;
    }

    // Reads the button that started the drag.
    private bool IsHeldButtonPressed()
    {
        var mouse = Mouse.current;
        if (mouse == null) return false;
        var button = heldButton == 1 ? mouse.rightButton : mouse.leftButton;
        return button.isPressed;
    }

    private static Vector2 PointerScreenPosition() =>
        Mouse.current != null ? Mouse.current.position.ReadValue() : Vector2.zero;

    private class SynergyRow
    {
        public VisualElement Root;
        public VisualElement Icon;
        public VisualElement Shade;
        public SynergyData Synergy;
        public int Amount;

        public readonly VisualElement[] Pips = new VisualElement[4];
    }

    private class TokenRow
    {
        public VisualElement Root;
        public Label Count;
        public VisualElement Icon;
        public VisualElement Glint;
        public bool GlintOn;
        public SynergyData Synergy;
        public int Tokens;

        public readonly List<VisualElement> Sprites = new();
        public readonly VisualElement[] GlintStrips = new VisualElement[GlintStripCount];
        public readonly VisualElement[] GlintFills = new VisualElement[GlintStripCount];
    }
}
