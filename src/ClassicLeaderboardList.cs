/*
 * Draws a weekly leaderboard as UI Toolkit rows laid over a uGUI panel rect, and gives it
 * mouse-drag and controller support. Rebuild turns the manager's card list into row elements
 * whenever the update event fires or a once-a-second signature poll sees a change. Every
 * LateUpdate, Place copies the rect's screen bounds onto the list and hides it when covered, then
 * ApplyPendingScroll restores or centres the offset once layout exists. UpdateNavigation then
 * moves one invisible uGUI Selectable per row onto that row so controller focus, Up/Down chaining
 * and wins tooltips work across both UI systems.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Lean.Localization;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UIElements;

/// <summary>
/// Draws a scrollable weekly leaderboard into the grey inside of the Classic main menu panel,
/// reading DuelLeaderboardManager and rebuilding on every push.
/// </summary>
[RequireComponent(typeof(UIDocument))]
public class ClassicLeaderboardList : MonoBehaviour
{
    [Tooltip("The grey inside of the stone panel: the rows are drawn over this rect")]
    [SerializeField] private RectTransform area;

    [Tooltip("While any of these is active in the hierarchy the rows are hidden (they would draw over it)")]
    [SerializeField] private List<GameObject> hideWhileOpen = new();

    [Header("Controller navigation")]
    [Tooltip("Empty RectTransform under the canvas that holds the row stand-ins")]
    [SerializeField] private RectTransform proxyParent;
    [Tooltip("Its Left enters the list at the first row (Hero Cell Left)")]
    [SerializeField] private Selectable entrance;
    [Tooltip("Where Right leads from every row and from the variant icon")]
    [SerializeField] private Selectable sideExit;
    [Tooltip("Where Left leads from every row (Go Back)")]
    [SerializeField] private Selectable leftExit;
    [Tooltip("Sits below the list: its Up enters at the lowest visible row (Go Back)")]
    [SerializeField] private Selectable bottomEntrance;
    [Tooltip("The variant of the week above the list: Up from the first row (needs a Selectable + ClassicSynergyRowProxy)")]
    [SerializeField] private Selectable variant;

    private VisualElement root, areaElement;
    private ScrollView scroll;
    private Label empty;
    private VisualElement track, thumb;
    private Canvas canvas;

    /// <summary>
    /// Hash of the list last drawn; zero both before the first build and while no manager exists,
    /// so a missing manager never triggers rebuilds.
    /// </summary>
    private int shownSignature;
    private float nextRefresh;
    /// <summary>
    /// Set once the player's own row has been centred, so later rebuilds keep the user's offset
    /// instead of jumping back.
    /// </summary>
    private bool scrolledToMe;
    /// <summary>
    /// Rebuild cannot scroll until layout has run, so the wanted offset or row index waits here
    /// until ApplyPendingScroll can use it.
    /// </summary>
    private bool scrollPending;
    private float pendingOffset;
    private int pendingMeIndex = -1;

    /// <summary>Pixels a mouse press has to travel before it turns into a drag scroll</summary>
    private const float DragThreshold = 4;
    /// <summary>
    /// Id of the mouse pointer that pressed inside the list, or -1 when none; dragging only turns
    /// true after the press moves past DragThreshold.
    /// </summary>
    private int dragPointer = -1;
    private bool dragging;
    /// <summary>
    /// The wins element whose tooltip is showing; HideTooltip only ends the shared tooltip while
    /// this is set, so it never closes another control's tooltip.
    /// </summary>
    private VisualElement tooltipOwner;
    private float dragStartY, dragStartOffset;

    /// <summary>
    /// The serialized neighbours that the panel buttons had before UpdateNavigation rewired them,
    /// kept so RestoreEntrance can put them back.
    /// </summary>
    private Selectable entranceOriginalLeft, bottomEntranceOriginalUp;
    private bool entranceLinked;

    /// <summary>
    /// Per row: the element, active wins and passive wins, kept so a controller tooltip can be
    /// shown from an index without the card.
    /// </summary>
    private readonly List<(VisualElement, int, int)> rows = new();
    private readonly List<ClassicSynergyRowProxy> proxies = new();
    private int focusedRow = -1;

    private const string RowMe = "jk-lb-row--me";
    private const string RowFirst = "jk-lb-row--first";
    private const string RowFocus = "jk-lb-row--focus";

    /// <summary>
    /// Vertical distance between row tops in panel pixels; every offset calculation here (centring,
    /// focus scrolling, lowest visible row) assumes rows sit at this pitch.
    /// </summary>
    private const float RowPitch = 13 + 1;
    private const float RefreshInterval = 1;
    private const float TooltipGap = 4;
    private const string WinsTooltipKey = "leaderboard_victory_counter";

    private void OnEnable()
    {
        root = GetComponent<UIDocument>().rootVisualElement;
        areaElement = root.Q<VisualElement>("lb-area");
        scroll = root.Q<ScrollView>("lb-scroll");
        empty = root.Q<Label>("lb-empty");
        track = root.Q<VisualElement>("lb-track");
        thumb = root.Q<VisualElement>("lb-thumb");

        // Only the root canvas is kept: its camera and transform are needed to map between screen
        // and world points.
        canvas = area ? area.GetComponentInParent<Canvas>()?.rootCanvas : null;

        // The built-in scrollers stay hidden: the thin bar (track/thumb) is drawn by hand
        scroll.verticalScrollerVisibility = ScrollerVisibility.Hidden;
        scroll.horizontalScrollerVisibility = ScrollerVisibility.Hidden;
        // A whole row per wheel notch
        scroll.mouseWheelScrollSize = RowPitch;
        scroll.touchScrollBehavior = ScrollView.TouchScrollBehavior.Clamped;
        // Keeps the hand-drawn thumb in step with any offset change, including the ScrollView's
        // own.
        scroll.verticalScroller.valueChanged += _ => UpdateThumb();
        RegisterDrag();

        shownSignature = 0;
        scrolledToMe = false;
        nextRefresh = 0;

        // Subscribed here and removed in OnDisable, so a disabled list does not rebuild on pushes.
        DuelLeaderboardManager.OnLeaderboardUpdate += Rebuild;

        if (entrance) entranceOriginalLeft = entrance.navigation.selectOnLeft;
        if (bottomEntrance) bottomEntranceOriginalUp = bottomEntrance.navigation.selectOnUp;
        // If several other tooltip components sit on the variant, the last one returned by
        // GetComponents ends up as the override.
        if (variant && variant.TryGetComponent(out ClassicSynergyRowProxy variantProxy))
        {
            // The variant's proxy shows the icon's own tooltip instead of its default one
            foreach (ITooltipHaver haver in variant.GetComponents<ITooltipHaver>())
            {
                if (haver is not ClassicSynergyRowProxy)
                    variantProxy.ShowOverride = haver.ShowTooltip;
            }
        }

        // Place runs before Rebuild so the area element already has a size when the pending scroll
        // is first tried.
        Place();
        Rebuild();
    }

    private void OnDisable()
    {
        DuelLeaderboardManager.OnLeaderboardUpdate -= Rebuild;
        EndDrag();
        HideTooltip();
        SetProxiesShown(false);
        RestoreEntrance();
    }

    private void LateUpdate()
    {
        Place();
        ApplyPendingScroll();
        UpdateNavigation();

        // OnLeaderboardUpdate is the main path; this poll catches changes that arrived
        // without the event, e.g. while this object was still disabled
        if (Time.unscaledTime < nextRefresh) return;
        nextRefresh = Time.unscaledTime + RefreshInterval;
        // A rebuild replaces every row element, so it only happens when the hash of the data
        // differs from the one drawn.
        if (Signature(Entries()) != shownSignature) Rebuild();
    }

    /// <summary>Follow the panel rect; hides the rows while the panel is inactive or covered</summary>
    private void Place()
    {
        if (root?.panel == null || !area) return;

        // Any active entry of hideWhileOpen hides the whole document, and any drag or tooltip in
        // progress is ended with it.
        bool visible = area.gameObject.activeInHierarchy && !Covered();
        root.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
        if (!visible)
        {
            EndDrag();
            HideTooltip();
            return;
        }

        Vector3[] corners = new Vector3[4];
        area.GetWorldCorners(corners);
        // Screen Space Overlay canvases need a null camera for WorldToScreenPoint; other modes use
        // the canvas camera.
        Camera camera = canvas && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so the second and
        // fourth corners give the top-left and bottom-right.
        Vector2 topLeft = ToPanel(RectTransformUtility.WorldToScreenPoint(camera, corners[1]));
        Vector2 bottomRight = ToPanel(RectTransformUtility.WorldToScreenPoint(camera, corners[3]));

        // Rounded to whole panel pixels for each edge and size.
        areaElement.style.left = Mathf.Round(topLeft.x);
        areaElement.style.top = Mathf.Round(topLeft.y);
        areaElement.style.width = Mathf.Round(bottomRight.x - topLeft.x);
        areaElement.style.height = Mathf.Round(bottomRight.y - topLeft.y);
    }

    /// <summary>
    /// Screen coordinates start at the bottom-left while the panel's start at the top-left, so y is
    /// flipped before the panel conversion.
    /// </summary>
    private Vector2 ToPanel(Vector2 screen) =>
        RuntimePanelUtils.ScreenToPanel(root.panel, new Vector2(screen.x, Screen.height - screen.y));

    private bool Covered()
    {
        foreach (GameObject go in hideWhileOpen)
            if (go && go.activeInHierarchy) return true;
        return false;
    }

    /// <summary>The weekly list, null while there is no leaderboard manager</summary>
    private static List<LeaderboardPlayerCard> Entries() =>
        DuelLeaderboardManager.Instance ? DuelLeaderboardManager.Instance.GetFullLeaderboard() : null;

    /// <summary>
    /// Mixes the count and, per card, the ID hash, points and both win counts; a change to a name
    /// or icon alone leaves it the same. A null list hashes to zero.
    /// </summary>
    private static int Signature(List<LeaderboardPlayerCard> entries)
    {
        if (entries == null) return 0;

        int hash = 17 + entries.Count;
        foreach (LeaderboardPlayerCard entry in entries)
            hash = hash * 31 + (entry.ID?.GetHashCode() ?? 0) * 7
                   + entry.Points + entry.ActiveWins + entry.PassiveWins;
        return hash;
    }

    private void Rebuild()
    {
        if (scroll == null) return;

        List<LeaderboardPlayerCard> entries = Entries();
        shownSignature = Signature(entries);

        // The current offset is read before Clear empties the content, so the view can return to
        // the same place after the rebuild.
        float offset = scroll.scrollOffset.y;
        // The tooltip's owner element is about to be removed, so the tooltip is closed first.
        HideTooltip();

        scroll.Clear();
        rows.Clear();
        focusedRow = -1;
        string myId = ConnectionManager.ServerConnection?.GetPlayerID();
        int meIndex = -1;
        int count = entries?.Count ?? 0;
        for (int i = 0; i < count; i++)
        {
            LeaderboardPlayerCard entry = entries[i];
            // An empty or missing local ID marks no row as the player's own.
            bool me = !string.IsNullOrEmpty(myId) && entry.ID == myId;
            if (me) meIndex = i;

            // Positions are 1-based: the first card gets rank 1 and the first-place style.
            VisualElement row = BuildRow(entry, i + 1, me);
            scroll.Add(row);
            rows.Add((row, entry.ActiveWins, entry.PassiveWins));
        }

        bool hasEntries = count > 0;
        empty.style.display = hasEntries ? DisplayStyle.None : DisplayStyle.Flex;
        // With no cards the label shows the localized loading text, falling back to "Loading".
        empty.text = hasEntries ? "" : LeanLocalization.GetTranslationText("DuelFirstLoading", "Loading");

        pendingOffset = offset;
        // Only the first rebuild that finds the player asks for centring; after that the captured
        // offset is restored.
        pendingMeIndex = scrolledToMe ? -1 : meIndex;
        scrollPending = true;
        // Tried at once in case layout is already valid; otherwise the geometry callbacks and
        // LateUpdate retry it.
        ApplyPendingScroll();
    }

    /// <summary>
    /// Waits until the viewport and the rows have a laid-out size, then restores the previous
    /// offset or, the first time, centres the player's own row.
    /// </summary>
    private void ApplyPendingScroll()
    {
        if (!scrollPending || scroll == null) return;

        float viewport = scroll.contentViewport.layout.height;
        float content = scroll.contentContainer.layout.height;
        int children = scroll.contentContainer.childCount;
        // NaN until the first layout pass: SetOffset would store NaN as scrollOffset
        if (float.IsNaN(viewport) || viewport <= 0
            || float.IsNaN(content) || (children > 0 && content < children * (float)RowPitch - 1))
            return;

        scrollPending = false;

        float wanted = pendingOffset;
        if (pendingMeIndex >= 0)
        {
            scrolledToMe = true;
            float top = pendingMeIndex * (float)RowPitch;
            // If the player's row fits in the first screen the list stays at the top; otherwise
            // its top is pulled up by half the space left. Example: row 10, viewport 100 gives top
            // 140 and offset 140 − floor(86 / 2) = 97, which SetOffset then clamps to the content.
            wanted = top + RowPitch <= viewport ? 0 : top - Mathf.Floor((viewport - RowPitch) / 2);
        }
        SetOffset(wanted);
    }

    private VisualElement BuildRow(LeaderboardPlayerCard entry, int position, bool me)
    {
        VisualElement row = new VisualElement();
        row.AddToClassList("jk-lb-row");
        if (me) row.AddToClassList(RowMe);
        if (position == 1) row.AddToClassList(RowFirst);

        // pickingMode = Ignore on every child: only the wins element is a hover target
        VisualElement rank = new VisualElement { pickingMode = PickingMode.Ignore };
        rank.AddToClassList("jk-lb-rank");
        VisualElement crown = new VisualElement { pickingMode = PickingMode.Ignore };
        crown.AddToClassList("jk-lb-rank__crown");
        Label position_ = new Label(position.ToString()) { pickingMode = PickingMode.Ignore };
        position_.AddToClassList("jk-lb-rank__num");
        rank.Add(crown);
        rank.Add(position_);
        row.Add(rank);

        VisualElement avatar = new VisualElement { pickingMode = PickingMode.Ignore };
        avatar.AddToClassList("jk-lb-avatar");
        Sprite icon = Icon(entry);
        if (icon) avatar.style.backgroundImage = new StyleBackground(icon);
        row.Add(avatar);

        Label name = new Label(entry.PlayerInfo?.PlayerName ?? "") { pickingMode = PickingMode.Ignore };
        name.AddToClassList("jk-lb-name");
        row.Add(name);

        Label points = new Label(entry.Points.ToString()) { pickingMode = PickingMode.Ignore };
        points.AddToClassList("jk-lb-points");
        row.Add(points);

        VisualElement wins = new VisualElement();
        wins.AddToClassList("jk-lb-wins");
        // The win counts are captured into the callbacks, so each row's tooltip shows the numbers
        // from the rebuild that made it.
        RegisterWinsTooltip(wins, entry.ActiveWins, entry.PassiveWins);
        // The row shows the sum of both win kinds; the tooltip breaks them apart.
        Label winsCount = new Label((entry.ActiveWins + entry.PassiveWins).ToString())
            { pickingMode = PickingMode.Ignore };
        winsCount.AddToClassList("jk-lb-wins__num");
        wins.Add(winsCount);
        row.Add(wins);

        return row;
    }

    /// <summary>Shows the wins tooltip on hover, but not while a drag scroll is in progress</summary>
    private void RegisterWinsTooltip(VisualElement wins, int active, int passive)
    {
        wins.RegisterCallback<PointerEnterEvent>(_ =>
        {
            // No tooltip opens while the pointer passes over rows during a drag scroll.
            if (dragging) return;
            ShowWinsTooltip(wins, active, passive);
        });
        wins.RegisterCallback<PointerLeaveEvent>(_ =>
        {
            // Only the element that opened the tooltip may close it, so leaving one row does not
            // close a tooltip shown for another.
            if (tooltipOwner == wins) HideTooltip();
        });
    }

    private void ShowWinsTooltip(VisualElement owner, int active, int passive)
    {
        TooltipManager manager = TooltipManager.Instance;
        // Panel x is scaled by panel width to screen width; a zero width would divide by zero, so
        // nothing is shown.
        float panelWidth = root.worldBound.width;
        if (!manager || panelWidth <= 0) return;

        tooltipOwner = owner;
        manager.SetUp(
            FillValues(LeanLocalization.GetTranslationText(WinsTooltipKey, ""), active.ToString(), passive.ToString()),
            "", "", "", 0);
        // The tooltip's left edge sits TooltipGap panel pixels right of the list area, converted
        // to screen pixels.
        manager.AnchorLeftEdgeToScreenX(
            (areaElement.worldBound.xMax + TooltipGap) / panelWidth * Screen.width);
    }

    private void HideTooltip()
    {
        if (tooltipOwner == null) return;
        tooltipOwner = null;
        if (TooltipManager.Instance) TooltipManager.Instance.End();
    }

    /// <summary>Replaces each placeholder group of the template, in order, with the given values</summary>
    private static string FillValues(string text, params string[] values)
    {
        // Carriage returns are removed first so templates behave the same with either line ending.
        text = (text ?? "").Replace("\r", "");
        StringBuilder sb = new();
        int pos = 0, index = 0;
        // Each match is a parenthesised part followed by one or more brace groups, a lone brace
        // group, or a lone parenthesised part; the whole match becomes the next value. Example:
        // "(a){x} and {y}" with "3", "2" gives "3 and 2". Matches beyond the given values become
        // empty.
        for (Match m = Regex.Match(text, @"\([^(]+\)({[^{]+})+|{[^{]+}|\([^(]+\)", RegexOptions.Multiline);
             m.Success; m = m.NextMatch())
        {
            sb.Append(text, pos, m.Index - pos);
            sb.Append(index < values.Length ? values[index] : "");
            index++;
            pos = m.Index + m.Length;
        }
        // Text after the last match is copied unchanged; a template with no matches comes back as
        // it was.
        sb.Append(text, pos, text.Length - pos);
        return sb.ToString();
    }

    private static Sprite Icon(LeaderboardPlayerCard entry)
    {
        // No skin manager or no player info leaves the avatar without a background image.
        if (!SkinManager.Instance || entry.PlayerInfo == null) return null;
        return SkinManager.GetIcon(entry.PlayerInfo.PlayerIcon)?.Image;
    }

    /// <summary>
    /// Controller navigation, rebuilt every frame: one stand-in Selectable per row is placed at
    /// the row's position, the stand-ins chain Up/Down between the rows, and the panel's own
    /// buttons take Left and Right.
    /// </summary>
    private void UpdateNavigation()
    {
        bool panel = proxyParent && root?.panel != null
                     && root.style.display == DisplayStyle.Flex
                     && canvas && !float.IsNaN(root.worldBound.width) && root.worldBound.width > 0;

        if (!panel)
        {
            SetProxiesShown(false);
            RestoreEntrance();
            return;
        }

        bool variantExists = variant && variant.isActiveAndEnabled;
        Rect viewport = scroll.contentViewport.worldBound;

        for (int i = 0; i < rows.Count; i++)
        {
            // Proxies grow one per row as needed, so the index always equals proxies.Count when a
            // new one is made.
            if (i == proxies.Count) proxies.Add(CreateProxy(i));

            // Copied into a local so each lambda keeps its own row index and not the loop
            // variable.
            int index = i;
            ClassicSynergyRowProxy proxy = proxies[i];
            proxy.gameObject.SetActive(true);
            proxy.ShowOverride = () => ShowWinsTooltipController(index);
            proxy.MirrorCursor = true;

            Rect row = rows[i].Item1.worldBound;
            // Keep the stand-in inside the visible part of the list
            float y = float.IsNaN(viewport.height)
                ? row.center.y
                : Mathf.Clamp(row.center.y, viewport.yMin + 7, viewport.yMax - 7);
            PlaceAt(proxy.transform, new Vector2(areaElement.worldBound.xMax, y));
        }
        for (int i = rows.Count; i < proxies.Count; i++) proxies[i].gameObject.SetActive(false);

        Selectable firstProxy = rows.Count > 0 ? proxies[0].GetComponent<Selectable>() : null;
        for (int i = 0; i < rows.Count; i++)
        {
            // The first row leads Up to the variant icon when it is active, otherwise nowhere.
            Selectable up = i > 0 ? proxies[i - 1].GetComponent<Selectable>() : variantExists ? variant : null;
            Selectable down = i + 1 < rows.Count ? proxies[i + 1].GetComponent<Selectable>() : null;
            SetNavigation(proxies[i].GetComponent<Selectable>(), up, down, leftExit, sideExit);
        }
        // The variant is wired after the rows so Down from it reaches the first row; with no rows
        // it has no Down.
        if (variantExists) SetNavigation(variant, null, firstProxy, null, sideExit);

        if (entrance)
        {
            // Left from the entrance goes to the first row, else to the variant, else to its
            // serialized target.
            Selectable left = firstProxy ? firstProxy : variantExists ? variant : entranceOriginalLeft;
            Navigation navigation = entrance.navigation;
            if (navigation.selectOnLeft != left)
            {
                navigation.selectOnLeft = left;
                entrance.navigation = navigation;
            }
            entranceLinked = true;
        }
        if (bottomEntrance)
        {
            Selectable up = variantExists ? variant : bottomEntranceOriginalUp;
            // Lowest row inside the viewport
            if (rows.Count > 0)
            {
                float viewportHeight = scroll.contentViewport.layout.height;
                int visible = float.IsNaN(viewportHeight)
                    ? 0
                    : Mathf.FloorToInt((scroll.scrollOffset.y + viewportHeight - 1) / RowPitch);
                up = proxies[Mathf.Clamp(visible, 0, rows.Count - 1)].GetComponent<Selectable>();
            }
            Navigation navigation = bottomEntrance.navigation;
            if (navigation.selectOnUp != up)
            {
                navigation.selectOnUp = up;
                bottomEntrance.navigation = navigation;
            }
            // Marks that the panel buttons were rewired, so RestoreEntrance has something to undo.
            entranceLinked = true;
        }

        UpdateFocus();
    }

    /// <summary>
    /// Highlights the row whose stand-in is selected (only while the mouse is not the last
    /// device), plays the select sound, and scrolls the row into view.
    /// </summary>
    private void UpdateFocus()
    {
        GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        int focused = -1;
        if (selected && !InputManager.IsLastDeviceMouse)
            for (int i = 0; i < rows.Count; i++)
                if (proxies[i].gameObject == selected) focused = i;
        // Only a change of focused row updates styles, plays the sound and scrolls, so holding
        // focus does none of these every frame.
        if (focused == focusedRow) return;

        if (focusedRow >= 0 && focusedRow < rows.Count)
            rows[focusedRow].Item1.RemoveFromClassList(RowFocus);
        focusedRow = focused;
        if (focused < 0) return;

        rows[focused].Item1.AddToClassList(RowFocus);
        AudioMenuOpener.Play(SoundType.Select);

        float viewport = scroll.contentViewport.layout.height;
        float top = focused * (float)RowPitch;
        float bottom = top + RowPitch - 1;
        float offset = scroll.scrollOffset.y;
        // Scrolls the least needed to show the whole row. Example: row 8 spans 112–125; with
        // offset 28 and viewport 84 the bottom 125 passes 112, so the offset becomes 125 − 84 =
        // 41.
        if (top < offset) SetOffset(top);
        else if (!float.IsNaN(viewport) && bottom > offset + viewport) SetOffset(bottom - viewport);
    }

    private void ShowWinsTooltipController(int index)
    {
        if (index < 0 || index >= rows.Count || !TooltipManager.Instance || !area) return;

        (VisualElement row, int active, int passive) = rows[index];
        Vector3[] corners = new Vector3[4];
        area.GetWorldCorners(corners);
        // The wins element becomes the tooltip owner so a later mouse leave on it closes the
        // tooltip too.
        VisualElement aim = row.Q<VisualElement>(null, "jk-lb-wins") ?? row;
        ShowWinsTooltip(aim, active, passive);

        // The tooltip lands on the panel's right edge, at the row's height
        Vector3 position = new Vector3(corners[2].x, proxies[index].transform.position.y, 0);
        // Never under the controller cursor's hand when it points at this row
        CursorController cursor = CursorController.activeCursor;
        if (cursor && cursor.Owner == proxies[index].gameObject)
            position.x = Mathf.Max(position.x, cursor.HandRightWorldX());
        TooltipManager.SetControllerPosition(position);
    }

    /// <summary>A stand-in row: an empty Selectable with a ClassicSynergyRowProxy</summary>
    private ClassicSynergyRowProxy CreateProxy(int index)
    {
        GameObject row = new GameObject($"Leaderboard Row {index}", typeof(RectTransform));
        // Parented with worldPositionStays false so the new object takes the parent's local space;
        // PlaceAt moves it afterwards.
        row.transform.SetParent(proxyParent, false);
        Selectable selectable = row.AddComponent<Selectable>();
        selectable.transition = Selectable.Transition.None;
        return row.AddComponent<ClassicSynergyRowProxy>();
    }

    private void SetProxiesShown(bool shown)
    {
        foreach (ClassicSynergyRowProxy proxy in proxies)
            if (proxy && proxy.gameObject.activeSelf != shown) proxy.gameObject.SetActive(shown);

        // Hiding also clears the focus style, so a stale highlight doesn't remain when the list
        // returns.
        if (!shown && focusedRow >= 0 && focusedRow < rows.Count)
            rows[focusedRow].Item1.RemoveFromClassList(RowFocus);
        if (!shown) focusedRow = -1;
    }

    /// <summary>Put the panel's own buttons back the way their serialized navigation has them</summary>
    private void RestoreEntrance()
    {
        // Runs only after UpdateNavigation linked the buttons, so serialized navigation is not
        // rewritten on every hidden frame.
        if (!entranceLinked) return;
        entranceLinked = false;
        if (entrance)
        {
            Navigation navigation = entrance.navigation;
            navigation.selectOnLeft = entranceOriginalLeft;
            entrance.navigation = navigation;
        }
        if (bottomEntrance)
        {
            Navigation navigation = bottomEntrance.navigation;
            navigation.selectOnUp = bottomEntranceOriginalUp;
            bottomEntrance.navigation = navigation;
        }
    }

    /// <summary>
    /// Converts a panel position to screen pixels and then to a world point on the canvas,
    /// and moves the target there.
    /// </summary>
    private void PlaceAt(Transform target, Vector2 panelPoint)
    {
        Rect panel = root.worldBound;
        // Panel y grows downward and screen y upward, hence 1 − y/height; the ratio maps panel
        // pixels to screen pixels.
        Vector2 screen = new Vector2(
            panelPoint.x / panel.width * Screen.width,
            (1 - panelPoint.y / panel.height) * Screen.height);
        // If the point can't be projected onto the canvas plane the target stays where it is.
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(
                (RectTransform)canvas.transform, screen, canvas.worldCamera, out Vector3 world)) return;
        // Only x and y follow the row; the target keeps its own depth.
        world.z = target.position.z;
        if (target.position != world) target.position = world;
    }

    private static void SetNavigation(Selectable selectable, Selectable up, Selectable down,
        Selectable left, Selectable right)
    {
        if (!selectable) return;

        Navigation navigation = selectable.navigation;
        // Returns early when nothing changed, so the navigation struct isn't reassigned every
        // frame.
        if (navigation.mode == Navigation.Mode.Explicit && navigation.selectOnUp == up
            && navigation.selectOnDown == down && navigation.selectOnLeft == left
            && navigation.selectOnRight == right) return;

        navigation.mode = Navigation.Mode.Explicit;
        navigation.selectOnUp = up;
        navigation.selectOnDown = down;
        navigation.selectOnLeft = left;
        navigation.selectOnRight = right;
        selectable.navigation = navigation;
    }

    #region Scrolling

    /// <summary>
    /// Zero when everything fits, so offsets clamp to the top.
    /// </summary>
    private float MaxOffset() =>
        Mathf.Max(0, scroll.contentContainer.layout.height - scroll.contentViewport.layout.height);

    private void SetOffset(float offset)
    {
        // Offsets are whole pixels between zero and the largest offset the content allows.
        scroll.scrollOffset = new Vector2(0, Mathf.Clamp(Mathf.Round(offset), 0, MaxOffset()));
        UpdateThumb();
    }

    /// <summary>The thin bar, sized to the view fraction, hidden when everything fits</summary>
    private void UpdateThumb()
    {
        float content = scroll.contentContainer.layout.height;
        // NaN until the first layout pass: Mathf.Max(4, NaN) would size the thumb to NaN pixels
        float viewport = scroll.contentViewport.layout.height;
        // The half-pixel margin keeps rounding noise from showing the bar when the content only
        // just fits.
        bool overflow = content > viewport + 0.5f && !float.IsNaN(content) && !float.IsNaN(viewport);
        track.style.display = overflow ? DisplayStyle.Flex : DisplayStyle.None;
        if (!overflow) return;

        // The thumb is at least 4px tall
        float height = track.layout.height;
        // Before the track has a size, the viewport height minus 2 is used instead.
        if (float.IsNaN(height) || height <= 0) height = viewport - 2;
        float thumbHeight = Mathf.Max(4, Mathf.Round(height * viewport / content));
        // The thumb travels the track space left over, in proportion to the offset. Example: track
        // 98, viewport 100, content 280 gives a 35 px thumb; offset 60 of 180 puts its top at
        // round(63 × 60 / 180) = 21.
        float thumbTop = Mathf.Round((height - thumbHeight) * (scroll.scrollOffset.y / MaxOffset()));
        thumb.style.height = thumbHeight;
        thumb.style.top = thumbTop;
    }

    private void RegisterDrag()
    {
        // Layout changes in the view or its content retry a waiting scroll and resize the bar.
        scroll.RegisterCallback<GeometryChangedEvent>(_ => { ApplyPendingScroll(); UpdateThumb(); });
        scroll.contentContainer.RegisterCallback<GeometryChangedEvent>(_ => { ApplyPendingScroll(); UpdateThumb(); });
        track.RegisterCallback<GeometryChangedEvent>(_ => UpdateThumb());

        scroll.RegisterCallback<PointerDownEvent>(evt =>
        {
            // Only the left mouse button starts a drag; touch and pen use the ScrollView's own
            // handling.
            if (evt.button != 0 || evt.pointerType != PointerType.mouse) return;
            dragPointer = evt.pointerId;
            dragging = false;
            dragStartY = evt.position.y;
            dragStartOffset = scroll.scrollOffset.y;
        }, TrickleDown.TrickleDown);

        scroll.RegisterCallback<PointerMoveEvent>(evt =>
        {
            if (evt.pointerId != dragPointer) return;
            // If the button was released without an up event reaching the list, the drag ends
            // here.
            if ((evt.pressedButtons & 1) == 0) { EndDrag(); return; }

            float delta = evt.position.y - dragStartY;
            if (!dragging)
            {
                // Below four pixels the press stays a plain click, and the tooltip can still open.
                if (Mathf.Abs(delta) < DragThreshold) return;
                dragging = true;
                HideTooltip();
                // Capturing keeps move events coming even when the pointer leaves the list.
                scroll.CapturePointer(dragPointer);
            }
            // Dragging down reveals the rows above, like any ScrollView
            SetOffset(dragStartOffset - delta);
            evt.StopPropagation();
        }, TrickleDown.TrickleDown);

        scroll.RegisterCallback<PointerUpEvent>(evt =>
        {
            if (evt.pointerId != dragPointer || evt.button != 0) return;
            EndDrag();
        }, TrickleDown.TrickleDown);

        // Losing capture any other way also clears the drag state.
        scroll.RegisterCallback<PointerCaptureOutEvent>(_ => { dragPointer = -1; dragging = false; });

        // The mouse wheel is scrolled by the ScrollView itself; re-apply the offset on the next
        // scheduler tick, after its scrollOffset has taken effect
        scroll.RegisterCallback<WheelEvent>(_ => scroll.schedule.Execute(() => SetOffset(scroll.scrollOffset.y)));
    }

    private void EndDrag()
    {
        // Capture is released only if the list still holds it for this pointer.
        if (scroll != null && dragPointer >= 0 && scroll.HasPointerCapture(dragPointer))
            scroll.ReleasePointer(dragPointer);
        dragPointer = -1;
        dragging = false;
    }

    #endregion
}
