/*
 * Builds and drives a UI Toolkit column of synergy rows from the synergy manager's hero counts and
 * the shop's token list, redrawing on either source's change event. Refresh turns both sources
 * into sorted entries, grows a pool of rows, binds each row in use and hides the rest. Update
 * reruns the synergy count once on a later frame after a change, animates a glint on rows with
 * tokens and a shake on refused presses, and advances an active drag. A drag starts by forwarding
 * a synthetic pointer event to the matching hidden token display, then raycasts each frame to send
 * enter, exit and drop events until the mouse button that began it is released.
 */
using System.Collections.Generic;
using Synergies;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

// Classic synergy strip: one column of rows. Each row carries a synergy icon, a 4-segment
// meter, and a badge with the number of tokens the player holds. Dragging a row's slot
// picks the token up through the classic Token Container.
[RequireComponent(typeof(UIDocument))]
public class SynergyStrip : MonoBehaviour
{
    /// <summary>
    /// USS classes toggled on each row's root by Bind and ApplyHeld.
    /// </summary>
    private const string RowRaised = "jk-row--raised";
    private const string RowInactive = "jk-row--inactive";
    private const string RowSmall = "jk-row--small";
    private const string RowFirstSmall = "jk-row--first-small";
    private const string RowHeld = "jk-row--held";
    private const int IconSize = 22;
    /// <summary>
    /// The glint is GlintStripCount bands, each 2 px below the last; each row flashes for
    /// GlintDuration seconds once per GlintPeriod, delayed GlintStagger seconds per row index.
    /// </summary>
    private const int GlintStripCount = 11;
    private const int GlintWidth = 3;
    private const float GlintPeriod = 3.5f;
    private const float GlintDuration = 0.45f;
    private const float GlintStagger = 0.35f;
    /// <summary>
    /// Each shake offset is held this long, so the four-step shake lasts 0.2 s.
    /// </summary>
    private const float ShakeStepTime = 0.05f;
    /// <summary>
    /// Index 0 marks an unlit pip; indexes 1 to 3 are the colour of the lit pips, chosen from the
    /// hero count.
    /// </summary>
    private static readonly string[] PipTiers = { "jk-pip--off", "jk-pip--low", "jk-pip--mid", "jk-pip--max" };
    /// <summary>
    /// Tint for the icon of the synergy whose token is being dragged.
    /// </summary>
    private static readonly Color HeldGrey = new Color(0.45f, 0.45f, 0.45f);
    // Rows with no tokens to pick jerk horizontally, decaying to a stop.
    private static readonly int[] ShakeSteps = { 2, -2, 1, -1 };

    [Tooltip("Past this many rows, synergies with no heroes and no tokens are left out")]
    [SerializeField] private int maxRows = 13;

    /// <summary>
    /// Pooled elements of one row plus the values last bound to it, which the hover, press and
    /// glint code read instead of the entries list.
    /// </summary>
    private sealed class Row
    {
        public VisualElement Root;
        public VisualElement Slot;
        public Label Badge;
        public VisualElement Icon;
        public readonly VisualElement[] Pips = new VisualElement[4];
        /// <summary>
        /// Every element that shows the synergy sprite (icon, shade and each glint fill), so Bind
        /// can set them together.
        /// </summary>
        public readonly List<VisualElement> Sprites = new List<VisualElement>();
        public readonly VisualElement[] GlintStrips = new VisualElement[GlintStripCount];
        public readonly VisualElement[] GlintFills = new VisualElement[GlintStripCount];
        public VisualElement Glint;
        /// <summary>
        /// Last applied glint visibility, so the display style is written only when it changes.
        /// </summary>
        public bool GlintOn;
        /// <summary>
        /// Unscaled time the shake began; a negative value means no shake is running.
        /// </summary>
        public float ShakeStart = -1f;
        public int ShakeOffset;
        public SynergyData Synergy;
        public int Amount;
        public int Tokens;
    }

    /// <summary>
    /// One synergy's hero count and total held tokens, rebuilt on each Refresh.
    /// </summary>
    private struct Entry
    {
        public SynergyData Synergy;
        public int Amount;
        public int Tokens;
    }

    private readonly List<Row> rows = new List<Row>();
    private readonly List<Entry> entries = new List<Entry>();
    /// <summary>
    /// Reused every frame of a drag to avoid allocating.
    /// </summary>
    private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();
    /// <summary>
    /// Objects that got a synthetic pointer-enter and still await the matching exit.
    /// </summary>
    private readonly List<GameObject> dragHovered = new List<GameObject>();
    private readonly List<GameObject> hoverChain = new List<GameObject>();
    
    /// <summary>
    /// Frame on which a synergy change arrived; -1 means no recount is pending.
    /// </summary>
    private int recountAfterFrame = -1;
    private VisualElement panelRoot;
    private VisualElement stripRoot;
    private VisualElement rowsRoot;
    private Row hoveredRow;
    private bool dragging;
    /// <summary>
    /// Token display being dragged, its synergy and the mouse button that started the drag; EndDrag
    /// resets all three.
    /// </summary>
    private ShopTokenDisplay held;
    private SynergyData heldSynergy;
    private int heldButton;
    /// <summary>
    /// Slot element holding pointer capture for the drag, and the pointer id it captured.
    /// </summary>
    private VisualElement captured;
    private int capturedPointerId;
    /// <summary>
    /// Synthetic event data shared with the token display for the whole drag, from pointer down to
    /// pointer up or drop.
    /// </summary>
    private PointerEventData dragData;

    private void OnEnable()
    {
        panelRoot = GetComponent<UIDocument>().rootVisualElement;
        stripRoot = panelRoot.Q<VisualElement>("synergy-strip");
        rowsRoot = panelRoot.Q<VisualElement>("rows");
        // Drops the row pool and its elements, so rows are recreated under the current root.
        rows.Clear();
        rowsRoot.Clear();
        hoveredRow = null;

        SynergyManager.OnSynergyChanged += OnSynergyChanged;
        // Without a shop at enable time, token changes are not followed until the next enable.
        if (ShopData.Instance)
            ShopData.Instance.OnTokensChange += Refresh;
        Refresh();
    }

    private void OnDisable()
    {
        // Ends an active drag without a drop, so pointer capture and the picked token are released
        // before updates stop.
        if (dragging)
            EndDrag(false);
        SynergyManager.OnSynergyChanged -= OnSynergyChanged;
        if (ShopData.Instance)
            ShopData.Instance.OnTokensChange -= Refresh;
    }

    private void Start()
    {
        // Requests an initial synergy count on the first frame.
        if (SynergyManager.Instance)
            SynergyManager.Instance.UpdateSynergies();
    }

    private void OnSynergyChanged(SynergyData synergy, int amount)
    {
        Refresh();
        // Ask for one more settled pass after this frame, unless this change came from that pass.
        if (!recounting)
            recountAfterFrame = Time.frameCount;
    }

    /// <summary>
    /// Set while RecountIfPending's own UpdateSynergies runs, so change events raised by it do not
    /// schedule another recount.
    /// </summary>
    private bool recounting;

    private void RecountIfPending()
    {
        // Runs only on a later frame than the change: a change on frame 100 recounts at the first
        // Update on frame 101 or after.
        if (recountAfterFrame < 0 || Time.frameCount <= recountAfterFrame || !SynergyManager.Instance)
            return;
        // Cleared before the call, so a burst of changes in one frame leads to a single recount.
        recountAfterFrame = -1;
        recounting = true;
        SynergyManager.Instance.UpdateSynergies();
        recounting = false;
    }

    public void Refresh()
    {
        // Returns early until OnEnable has found the rows container.
        if (rowsRoot == null)
            return;

        BuildEntries();
        // Within one enable the pool only grows; rows past the entry count are hidden, not
        // removed.
        while (rows.Count < entries.Count)
            rows.Add(CreateRow());

        // Index of the first entry with no heroes and no tokens, or -1; only that row gets the
        // first-small class.
        var firstSmall = entries.FindIndex(IsSmall);
        for (var i = 0; i < rows.Count; i++)
        {
            var inUse = i < entries.Count;
            rows[i].Root.style.display = inUse ? DisplayStyle.Flex : DisplayStyle.None;
            if (inUse)
                Bind(rows[i], entries[i], i == firstSmall);
        }

        // During a drag the tooltip is left alone; otherwise a hovered row still in use gets its
        // tooltip redrawn with the new values, and a now hidden row ends it.
        if (hoveredRow == null || dragging)
            return;
        if (rows.IndexOf(hoveredRow) < entries.Count)
            ShowTooltip(hoveredRow);
        else
        {
            hoveredRow = null;
            TooltipManager.Instance?.End();
        }
    }

    /// <summary>
    /// Example of the trim below: with maxRows 13 and 16 entries whose last 4 have no heroes and no
    /// tokens, it removes 3 and stops at 13; entries with heroes or tokens are kept, so the list
    /// can exceed maxRows.
    /// </summary>
    private void BuildEntries()
    {
        entries.Clear();

        // Pairs of synergy and count; one synergy may appear in several pairs, hence CountTokens.
        var tokens = ShopData.Instance ? ShopData.Instance.GetTokens() : new List<(SynergyData, int)>();
        if (SynergyManager.Instance)
        {
            // Every synergy the manager counts becomes an entry, even with zero heroes.
            foreach (var entry in SynergyManager.Instance.SynergiesToAmount)
                if (entry.Key)
                    entries.Add(new Entry { Synergy = entry.Key, Amount = entry.Value, Tokens = CountTokens(tokens, entry.Key) });
        }

        foreach (var token in tokens)
        {
            var synergy = token.Item1;
            // Adds synergies known only through tokens, once each, with an amount of zero; pairs
            // with a count of zero or less are skipped.
            if (!synergy || token.Item2 <= 0 || entries.Exists(e => e.Synergy == synergy))
                continue;
            entries.Add(new Entry { Synergy = synergy, Amount = 0, Tokens = CountTokens(tokens, synergy) });
        }

        // Most heroes first, then most tokens, then a stable A-Z order.
        entries.Sort((a, b) =>
        {
            var byAmount = b.Amount.CompareTo(a.Amount);
            if (byAmount != 0) return byAmount;
            var byTokens = b.Tokens.CompareTo(a.Tokens);
            if (byTokens != 0) return byTokens;
            // Ordinal comparison keeps the name order independent of culture.
            return string.CompareOrdinal(a.Synergy.Name, b.Synergy.Name);
        });

        // Past maxRows, synergies with no heroes and no tokens are trimmed from the tail.
        while (entries.Count > maxRows
               && entries[^1].Amount == 0
               && entries[^1].Tokens == 0)
            entries.RemoveAt(entries.Count - 1);
    }

    /// <summary>
    /// Sums every pair for the synergy: pairs (A,2), (B,1), (A,3) give 5 for A.
    /// </summary>
    private static int CountTokens(List<(SynergyData, int)> tokens, SynergyData synergy)
    {
        var total = 0;
        foreach (var token in tokens)
            if (token.Item1 == synergy)
                total += token.Item2;
        return total;
    }

    private Row CreateRow()
    {
        var row = new Row();
        // Only the row root and its slot take pointer events; inner parts ignore picking so hover
        // and presses land on those two.
        row.Root = Make(rowsRoot, PickingMode.Position, "jk-row");

        var pips = Make(row.Root, PickingMode.Ignore, "jk-row__pips");
        for (var i = 0; i < 4; i++)
            row.Pips[i] = Make(pips, PickingMode.Ignore, "jk-pip", $"jk-pip--{i}");

        row.Slot = Make(row.Root, PickingMode.Position, "jk-row__slot");
        var lift = Make(row.Slot, PickingMode.Ignore, "jk-row__lift");
        row.Icon = Make(lift, PickingMode.Ignore, "jk-row__icon");
        row.Sprites.Add(row.Icon);
        row.Sprites.Add(Make(lift, PickingMode.Ignore, "jk-row__shade"));
        row.Glint = Make(lift, PickingMode.Ignore, "jk-row__glint");
        for (var i = 0; i < GlintStripCount; i++)
        {
            var strip = Make(row.Glint, PickingMode.Ignore, "jk-row__glint-strip");
            // Each strip is a 2 px band moved down; its fill is moved up by the same amount so the
            // sprite inside lines up with the icon.
            strip.style.top = i * 2;
            var fill = Make(strip, PickingMode.Ignore, "jk-row__glint-fill");
            fill.style.top = -i * 2;
            row.GlintStrips[i] = strip;
            row.GlintFills[i] = fill;
            row.Sprites.Add(fill);
        }

        row.Badge = new Label { pickingMode = PickingMode.Ignore };
        row.Badge.AddToClassList("jk-row__badge");
        row.Slot.Add(row.Badge);

        // Hover is tracked on the whole row, presses only on the slot.
        row.Root.RegisterCallback<PointerEnterEvent>(_ => OnRowEnter(row));
        row.Root.RegisterCallback<PointerLeaveEvent>(_ => OnRowLeave(row));
        row.Slot.RegisterCallback<PointerDownEvent>(e => OnSlotPointerDown(e, row));
        return row;
    }

    private static VisualElement Make(VisualElement parent, PickingMode picking, params string[] classes)
    {
        var element = new VisualElement { pickingMode = picking };
        foreach (var cls in classes)
            element.AddToClassList(cls);
        parent.Add(element);
        return element;
    }

    /// <summary>
    /// Rows with no heroes and no tokens, styled small.
    /// </summary>
    private static bool IsSmall(Entry entry) => entry.Amount == 0 && entry.Tokens == 0;

    private void Bind(Row row, Entry entry, bool firstSmall)
    {
        row.Synergy = entry.Synergy;
        row.Amount = entry.Amount;
        row.Tokens = entry.Tokens;

        // Raised when tokens can be dragged, inactive when no heroes count, first-small only on
        // the boundary row.
        row.Root.EnableInClassList(RowRaised, entry.Tokens > 0);
        row.Root.EnableInClassList(RowInactive, entry.Amount == 0);
        row.Root.EnableInClassList(RowSmall, IsSmall(entry));
        row.Root.EnableInClassList(RowFirstSmall, firstSmall);

        var icon = new StyleBackground(entry.Synergy.Sprite);
        foreach (var element in row.Sprites)
            element.style.backgroundImage = icon;
        // Reapplied because a pooled row may now show a different synergy from the held one.
        ApplyHeld(row);

        row.Badge.text = $"x{entry.Tokens}";

        // Lights min(amount, 4) pips in one tier: amount 1 lights one low pip, 2 or 3 light that
        // many mid pips, 4 or more light all four at max, and 0 lights none.
        var lit = Mathf.Min(entry.Amount, PipTiers.Length);
        var tier = PipTiers[entry.Amount <= 1 ? 1 : (entry.Amount >= PipTiers.Length ? 3 : 2)];
        for (var i = 0; i < 4; i++)
        {
            // Removes every tier class first, so a rebound pip keeps exactly one.
            foreach (var t in PipTiers)
                row.Pips[i].RemoveFromClassList(t);
            row.Pips[i].AddToClassList(i < lit ? tier : PipTiers[0]);
        }
    }

    private void ApplyHeld()
    {
        foreach (var row in rows)
            ApplyHeld(row);
    }

    private void ApplyHeld(Row row)
    {
        // Held only during a drag and only for the row showing the dragged synergy; its icon turns
        // grey, others take the synergy's colour, or white without a synergy.
        var held = dragging && row.Synergy && row.Synergy == heldSynergy;
        row.Root.EnableInClassList(RowHeld, held);
        row.Icon.style.unityBackgroundImageTintColor = held
            ? HeldGrey
            : row.Synergy ? row.Synergy.Color : Color.white;
    }

    private void UpdateGlints()
    {
        // Unscaled time keeps glints running when the time scale is zero.
        var now = Time.unscaledTime;
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            var held = dragging && (Object)row.Synergy == heldSynergy;
            // Hidden rows, rows without tokens and the held synergy's row get a phase equal to the
            // period, never below the duration, so their glint stays off. Row 2 at 10 s: Repeat(10
            // - 0.7, 3.5) = 2.3, past 0.45, so off.
            var phase = i < entries.Count && row.Tokens > 0 && !held
                ? Mathf.Repeat(now - i * GlintStagger, GlintPeriod)
                : GlintPeriod;
            var on = phase < GlintDuration;
            if (on != row.GlintOn)
            {
                row.GlintOn = on;
                row.Glint.style.display = on ? DisplayStyle.Flex : DisplayStyle.None;
            }
            if (!on)
                continue;

            // The strips sweep 35 px across the icon; the fills move back so the sprite stays put.
            const int sweepPx = 35;
            // The offset runs from -13 at the start of a flash up to 21 near its end; strip n sits
            // 10 - n px further right, giving a slanted band.
            var offset = -13 + Mathf.FloorToInt(phase / GlintDuration * sweepPx);
            for (var n = 0; n < GlintStripCount; n++)
            {
                var left = offset + (GlintStripCount - 1 - n);
                row.GlintStrips[n].style.left = left;
                row.GlintFills[n].style.left = -left;
            }
        }
    }

    private void UpdateShakes()
    {
        // Shakes also run on unscaled time.
        var now = Time.unscaledTime;
        foreach (var row in rows)
        {
            if (row.ShakeStart < 0f)
                continue;
            // Counts 0.05 s steps since the press: offsets +2, -2, +1, -1 px, then 0 from 0.2 s
            // on, which clears the translate and ends the shake.
            var step = Mathf.FloorToInt((now - row.ShakeStart) / ShakeStepTime);
            var offset = step < ShakeSteps.Length ? ShakeSteps[step] : 0;
            if (offset != row.ShakeOffset)
            {
                row.ShakeOffset = offset;
                // The Null keyword removes the inline translate, so the stylesheet value applies
                // again.
                row.Slot.style.translate = offset == 0
                    ? new StyleTranslate(StyleKeyword.Null)
                    : new StyleTranslate(new Translate(offset, 0));
            }
            if (step >= ShakeSteps.Length)
                row.ShakeStart = -1f;
        }
    }

    private void OnRowEnter(Row row)
    {
        // Recorded even during a drag, so Refresh can redraw the tooltip once the drag is over.
        hoveredRow = row;
        if (dragging)
            return;
        AudioMenuOpener.Play(Data.SoundType.Wax);
        ShowTooltip(row);
    }

    private void OnRowLeave(Row row)
    {
        // Only clears when leaving the recorded row, since the enter for another row may arrive
        // first.
        if (hoveredRow == row)
            hoveredRow = null;
        if (!dragging)
            TooltipManager.Instance?.End();
    }

    private void ShowTooltip(Row row)
    {
        var tooltip = TooltipManager.Instance;
        if (!tooltip)
            return;
        tooltip.ShowClassicSynergyToken(row.Synergy, row.Amount, row.Tokens);
        // Anchor the tooltip's right edge just left of the strip, in screen pixels.
        var width = panelRoot.worldBound.width;
        if (width > 0f)
            tooltip.AnchorRightEdgeToScreenX((stripRoot.worldBound.xMin - TooltipGap) / width * Screen.width);
    }

    private const float TooltipGap = 4f;

    private void OnSlotPointerDown(PointerDownEvent e, Row row)
    {
        // Only left or right presses start a drag, and not while one is running.
        if (dragging || e.button is not ((int)PointerEventData.InputButton.Left or (int)PointerEventData.InputButton.Right))
            return;
        // A row with no tokens shakes and plays a denied sound instead.
        if (row.Tokens <= 0)
        {
            row.ShakeStart = Time.unscaledTime;
            AudioMenuOpener.Play(Data.SoundType.Denied);
            return;
        }
        // The synthetic event data below needs an EventSystem.
        if (EventSystem.current == null)
            return;

        // The drag runs through the classic token display's own pointer handlers.
        var panel = ShopTokenPanel.Instance;
        var display = panel ? panel.GetTokenDisplay(row.Synergy) : null;
        if (!display)
        {
            Debug.LogWarning($"SynergyStrip: no ShopTokenDisplay for {row.Synergy.Name}. The classic Token Container must stay active (hidden) in the scene.");
            return;
        }

        // Event data made as if the press had hit the token display directly, so its own pointer
        // handlers run unchanged.
        dragData = new PointerEventData(EventSystem.current)
        {
            button = e.button == (int)PointerEventData.InputButton.Right
                ? PointerEventData.InputButton.Right
                : PointerEventData.InputButton.Left,
            position = PointerScreenPosition(),
            pointerPress = display.gameObject,
            pointerDrag = display.gameObject,
            dragging = true,
        };

        display.OnPointerDown(dragData);

        // The token was not picked up.
        if (ShopTokenDisplay.currentPicked != display)
            return;

        dragging = true;
        held = display;
        heldSynergy = row.Synergy;
        heldButton = e.button;
        captured = row.Slot;
        capturedPointerId = e.pointerId;
        // Capture keeps pointer events on the slot after the cursor leaves it; stopping
        // propagation keeps the press from other handlers.
        PointerCaptureHelper.CapturePointer(captured, capturedPointerId);
        e.StopPropagation();
        // Greys the held synergy's row.
        ApplyHeld();
    }

    private void Update()
    {
        // Recount, glints and shakes run every frame; the rest only during a drag.
        RecountIfPending();
        UpdateGlints();
        UpdateShakes();
        if (!dragging)
            return;

        // The token is destroyed/spent elsewhere mid-drag — abort without firing anything.
        if (!held || ShopTokenDisplay.currentPicked != held)
        {
            EndDrag(false);
            return;
        }

        // Feeds the current mouse position into the shared event data before the raycast.
        dragData.position = PointerScreenPosition();
        var target = RaycastUnderStrip();
        UpdateDragHover(target);

        // Releasing the button that began the drag drops on the current target; with no target
        // only the pointer-up is sent.
        if (!IsHeldButtonPressed())
            EndDrag(true, target);
    }

    private void EndDrag(bool drop, GameObject target = null)
    {
        // Keeps the token before clearing state, so the pointer-up and drop below still reach it.
        var token = held;
        dragging = false;
        held = null;
        heldSynergy = null;

        // Releases capture only if the slot still holds it.
        if (captured != null && PointerCaptureHelper.HasPointerCapture(captured, capturedPointerId))
            PointerCaptureHelper.ReleasePointer(captured, capturedPointerId);
        captured = null;

        // With the token gone, the pick is cleared by hand.
        if (token)
            token.OnPointerUp(dragData);
        else
            ClearOrphanedPick();

        // The drop goes up the target's hierarchy after the token's pointer-up.
        if (drop && token && target)
            ExecuteEvents.ExecuteHierarchy(target, dragData, ExecuteEvents.dropHandler);

        // Sends exits to every hovered object and empties the list.
        UpdateDragHover(null);
        ApplyHeld();
    }

    // Token gone mid-drag: reset the pick, the particle box triggers and the dragger.
    private static void ClearOrphanedPick()
    {
        ShopTokenDisplay.currentPicked = null;
        ParticleBoxManager.TargetToken = null;
        if (ParticleBoxManager.Instance)
            ParticleBoxManager.Instance.DeactivateTriggers();
        if (DraggerContainer.Instance)
            DraggerContainer.Instance.End();
    }

    // Ray-cast under the cursor, skipping UI Toolkit panels and the dragger's own tree.
    private GameObject RaycastUnderStrip()
    {
        raycastResults.Clear();
        // The EventSystem returns results sorted, so the first that is neither a UI Toolkit panel
        // nor inside the dragger becomes the target.
        EventSystem.current.RaycastAll(dragData, raycastResults);
        foreach (var result in raycastResults)
        {
            if (result.module is PanelRaycaster)
                continue;
            if (DraggerContainer.Instance && result.gameObject.transform.IsChildOf(DraggerContainer.Instance.transform))
                continue;
            dragData.pointerCurrentRaycast = result;
            return result.gameObject;
        }
        // With no target the current raycast is cleared, so handlers see no hit.
        dragData.pointerCurrentRaycast = default;
        return null;
    }

    // Replicates drag-over enter/exit for the objects under the held token.
    private void UpdateDragHover(GameObject target)
    {
        // Chain from the target up to the scene root. Objects only in the old chain get an exit,
        // objects only in the new one an enter, so moving between siblings exits just the branch
        // that was left.
        hoverChain.Clear();
        for (var t = target ? target.transform : null; t; t = t.parent)
            hoverChain.Add(t.gameObject);

        foreach (var previous in dragHovered)
            if (previous && !hoverChain.Contains(previous))
                ExecuteEvents.Execute(previous, dragData, ExecuteEvents.pointerExitHandler);
        foreach (var current in hoverChain)
            if (!dragHovered.Contains(current))
                ExecuteEvents.Execute(current, dragData, ExecuteEvents.pointerEnterHandler);

        dragHovered.Clear();
        dragHovered.AddRange(hoverChain);
        dragData.pointerEnter = target;
    }

    private bool IsHeldButtonPressed()
    {
        var mouse = Mouse.current;
        if (mouse == null)
            return false;
        // Reads the device directly; with no mouse the button counts as released, which ends the
        // drag with a drop.
        var button = heldButton == (int)PointerEventData.InputButton.Right ? mouse.rightButton : mouse.leftButton;
        return button.isPressed;
    }

    private static Vector2 PointerScreenPosition()
    {
        // Without a mouse the position is the screen origin.
        return Mouse.current == null ? Vector2.zero : Mouse.current.position.ReadValue();
    }
}
