using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.UIElements;

/// Pad navigation for a modal UI Toolkit panel: a bobbing pointing hand on the
/// focused item and a parked Selectable that holds the uGUI selection while the
/// panel is open. Horizontal input is edge-triggered; a held vertical repeats
/// and speeds up the longer it is held.
[RequireComponent(typeof(UIDocument))]
public abstract class ClassicModalPanel : MonoBehaviour {
    /// Added to the focused item's element and removed when focus leaves it.
    protected const string FocusClass = "jk-focus";
    // Held vertical input: the first repeat comes after RepeatDelay, then the
    // interval eases from RepeatInterval to FastInterval over AccelRamp seconds
    // once AccelDelay has passed.
    private const float RepeatDelay = 0.4f;
    private const float RepeatInterval = 0.08f;
    private const float AccelDelay = 0.6f;
    private const float AccelRamp = 1f;
    private const float FastInterval = 0.012f;
    private const int MaxStepsPerFrame = 4;
    private const float HandWidth = 30f;
    private const float HandHeight = 50f;
    private const float BobPeriod = 1.25f;
    // seconds of the period spent moving out; the rest eases back.
    private const float BobOut = 0.6333333f;
    // Minimum gap between hover sounds while the focus moves quickly.
    private const float HoverSoundGap = 0.06f;
    private static readonly Vector2 HandTip = new Vector2(14f, -15f);
    private static readonly Vector2 BobOffset = new Vector2(-7.3f, 6.2f);
    // Past this a mouse press on the scroll view becomes a drag, and the click
    // that follows it is ignored.
    private const float DragThreshold = 4f;

    /// Gets the selection back on close when no uGUI object was selected at open.
    [SerializeField][Tooltip("Gets the selection back on close when no uGUI object was selected at open")]
    private Selectable opener;

    protected readonly List<Item> items = new();
    protected int focus = -1;

    int dragPointer = -1;

    protected VisualElement root;
    protected ScrollView scroll;

    ModalInputState state;
    bool stateActive;
    GameObject park;
    GameObject returnTo;
    int openFrame;
    int heldDirection;
    int heldHorizontal;
    float holdStart;
    float nextRepeat;
    float lastHoverSound;
    int lastRow;
    bool scrollPending;
    VisualElement hand;
    bool padMode;
    float handStart;
    bool dragging;
    bool dragged;
    float dragStartY;
    float dragStartOffset;

    public bool IsOpen { get; private set; }
    /// How far page up/down and L1/R1 move the focus.
    protected abstract int PageSize { get; }

    protected abstract void Setup(VisualElement documentRoot);
    protected abstract void OnOpen();
    protected virtual void OnFocusChanged() { }

    protected static string SmallCaps(string text) {
        return "<smallcaps>" + text + "</smallcaps>";
    }

    protected class Item {
        public VisualElement Element;
        public Action Activate;
        /// Where the hand points for this item; the item's element when null.
        public VisualElement HandAnchor;
    }

    protected virtual void OnEnable() {
        InputManager.OnMouseModeChange += OnMouseModeChange;
        root = GetComponent<UIDocument>().rootVisualElement;
        // Hidden until Open.
        root.style.display = DisplayStyle.None;
        items.Clear();
        focus = -1;
        dragPointer = -1;
        dragging = false;
        dragged = false;
        Setup(root);
        hand = new VisualElement { pickingMode = PickingMode.Ignore };
        hand.AddToClassList("jk-hand");
        root.Add(hand);
        if (scroll != null) {
            // Every press starts clean; one that turns into a drag marks itself
            // so the click after it is ignored.
            root.RegisterCallback<PointerDownEvent>(_ => dragged = false, TrickleDown.TrickleDown);
            RegisterDrag(scroll);
        }
    }

    protected virtual void OnDisable() {
        InputManager.OnMouseModeChange -= OnMouseModeChange;
        if (IsOpen) Close();
    }

    public void Open() {
        if (IsOpen || !isActiveAndEnabled) return;
        // Thin font on every text surface the page built.
        ClassicThinFont.Apply(root);
        // On close the selection returns to the uGUI object selected at open,
        // else to the opener.
        var currentEventSystem = EventSystem.current;
        var current = currentEventSystem ? currentEventSystem.currentSelectedGameObject : null;
        // A PanelEventHandler selection belongs to a UI Toolkit panel, not a uGUI object, so it is
        // not worth returning to and the opener is used instead.
        returnTo = current && !current.GetComponent<PanelEventHandler>() ? current
            : opener ? opener.gameObject : null;
        TooltipManager.Instance?.End();
        IsOpen = true;
        openFrame = Time.frameCount;
        heldDirection = 0;
        heldHorizontal = 0;
        lastRow = 0;
        padMode = !InputManager.IsMouseActive;
        handStart = Time.unscaledTime;
        dragPointer = -1;
        dragging = false;
        dragged = false;
        // Items and focus survive while closed, so each open rebuilds them here
        // rather than accumulating duplicates.
        root.style.display = DisplayStyle.Flex;
        items.Clear();
        focus = -1;
        OnOpen();
        if (state == null) state = new ModalInputState(gameObject, this);
        InputManager.AddState(state);
        Park();
        // Start at the top of the list.
        if (scroll != null) scroll.scrollOffset = Vector2.zero;
        SetFocus(0, true);
    }

    /// Closes the panel and, a frame later, restores the selection taken at open.
    public void Close() {
        if (!IsOpen) return;
        IsOpen = false;
        root.style.display = DisplayStyle.None;
        InputManager.RemoveState(state);
        var currentEventSystem = EventSystem.current;
        if (currentEventSystem && park && currentEventSystem.currentSelectedGameObject == park)
            currentEventSystem.SetSelectedGameObject(null);
        var target = returnTo;
        returnTo = null;
        if (target && isActiveAndEnabled)
            StartCoroutine(WickedExtensions.Wait1Frame(() => {
                // Skipped if the panel reopened or the target went inactive during the wait.
                if (!IsOpen && target && target.activeInHierarchy && EventSystem.current)
                    EventSystem.current.SetSelectedGameObject(target);
            }, 1));
    }

    /// <summary>
    /// Holding the uGUI selection on an inert Selectable keeps uGUI navigation and submit from
    /// acting on the screen behind the panel.
    /// </summary>
    void Park() {
        if (!park) {
            park = new GameObject("Classic Modal Park");
            park.transform.SetParent(transform, false);
            var parked = park.AddComponent<Selectable>();
            // No transition and no navigation, so the parked object neither shows nor passes focus
            // to a neighbour.
            parked.transition = Selectable.Transition.None;
            parked.navigation = new Navigation { mode = Navigation.Mode.None };
        }
        var currentEventSystem = EventSystem.current;
        // SetSelectedGameObject cannot be called while the EventSystem is already mid-selection,
        // so the park waits for the next Update.
        if (currentEventSystem && currentEventSystem.currentSelectedGameObject != park && !currentEventSystem.alreadySelecting)
            currentEventSystem.SetSelectedGameObject(park);
    }

    protected Item AddItem(VisualElement element, Action activate) {
        var item = new Item { Element = element, Activate = activate };
        items.Add(item);
        return item;
    }

    protected void RegisterPointer(VisualElement element) {
        // Hovering an item focuses it in mouse mode.
        element.RegisterCallback<PointerEnterEvent>(_ => {
            var index = IndexOf(element);
            if (IsOpen && !padMode && index >= 0 && index != focus) SetFocus(index, false);
        });
        // Clicking an item focuses and activates it, unless the press was a drag.
        element.RegisterCallback<ClickEvent>(_ => {
            var index = IndexOf(element);
            if (!IsOpen || index < 0 || dragged) return;
            SetFocus(index, false);
            items[index].Activate?.Invoke();
        });
    }

    // Lets a left mouse press drag the scroll view's content.
    void RegisterDrag(ScrollView view) {
        view.RegisterCallback<PointerDownEvent>(evt => {
            if (!IsOpen || evt.button != (int)MouseButton.LeftMouse || evt.pointerType != PointerType.mouse) return;
            dragPointer = evt.pointerId;
            dragging = false;
            dragStartY = evt.position.y;
            dragStartOffset = view.scrollOffset.y;
        }, TrickleDown.TrickleDown);
        view.RegisterCallback<PointerMoveEvent>(evt => {
            if (evt.pointerId != dragPointer) return;
            // No left button in the move means the release was missed, so the drag ends here.
            if ((evt.pressedButtons & 1) == 0) { EndDrag(view); return; }
            var delta = evt.position.y - dragStartY;
            if (!dragging) {
                // Pointer capture is taken only once the threshold is crossed, so a plain click
                // still reaches the item under it.
                if (Mathf.Abs(delta) < DragThreshold) return;
                dragging = true;
                dragged = true;
                view.CapturePointer(dragPointer);
            }
            var max = Mathf.Max(0f, view.contentContainer.layout.height - view.contentViewport.layout.height);
            // Moving the pointer down by delta pulls content down, lowering the offset; max is
            // zero when the content fits, which pins the offset at 0.
            var offset = Mathf.Clamp(Mathf.Round(dragStartOffset - delta), 0f, max);
            view.scrollOffset = new Vector2(view.scrollOffset.x, offset);
            // A drag overrides any scroll-into-view still waiting for layout.
            scrollPending = false;
            evt.StopPropagation();
        }, TrickleDown.TrickleDown);
        view.RegisterCallback<PointerUpEvent>(evt => {
            if (evt.pointerId == dragPointer && evt.button == 0) EndDrag(view);
        }, TrickleDown.TrickleDown);
        // Capture can be lost without a pointer up, e.g. when the panel hides, so the drag state
        // is dropped here too.
        view.RegisterCallback<PointerCaptureOutEvent>(_ => {
            dragPointer = -1;
            dragging = false;
        });
    }

    void EndDrag(ScrollView view) {
        if (dragPointer >= 0 && view.HasPointerCapture(dragPointer)) view.ReleasePointer(dragPointer);
        dragPointer = -1;
        dragging = false;
    }

    void OnMouseModeChange(bool isMouse) {
        var next = !isMouse;
        if (!IsOpen || padMode == next) return;
        padMode = next;
        handStart = Time.unscaledTime;
        // Switching to the mouse focuses whatever lies under the pointer.
        if (!padMode) FocusUnderPointer();
    }

    // Walks up from the element under the mouse to the first registered item.
    void FocusUnderPointer() {
        if (Mouse.current == null || root.panel == null) return;
        var pointer = Mouse.current.position.ReadValue();
        // The mouse position has its origin at the bottom left while the panel's y runs down,
        // hence the flip before converting to panel space.
        var viewport = new Vector2(pointer.x, Screen.height - pointer.y);
        var panel = RuntimePanelUtils.ScreenToPanel(root.panel, viewport);
        // Picking returns the deepest element, often a label inside an item, so the walk climbs
        // parents until one is a registered item element.
        for (var element = root.panel.Pick(panel); element != null; element = element.parent) {
            var index = IndexOf(element);
            if (index < 0) continue;
            if (index != focus) SetFocus(index, false);
            break;
        }
    }

    void UpdateHand() {
        // The hand shows in pad mode only, at the focused item's HandAnchor or
        // else its element.
        var focused = padMode && focus >= 0 && focus < items.Count ? items[focus] : null;
        var landing = focused?.HandAnchor ?? focused?.Element;
        var rect = landing?.worldBound ?? default;
        // worldBound is NaN before the first layout and zero height while hidden; either hides the
        // hand instead of placing it at the origin.
        var visible = landing != null && !float.IsNaN(rect.x) && rect.height > 0f;
        // Inside the scroll content the hand shows only while the landing's
        // center lies within the viewport.
        if (visible && scroll != null && scroll.contentContainer.Contains(landing)) {
            var viewport = scroll.contentViewport.worldBound;
            var center = rect.center.y;
            visible = center >= viewport.yMin && center <= viewport.yMax;
        }
        hand.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
        if (!visible) return;
        var phase = Mathf.Repeat(Time.unscaledTime - handStart, BobPeriod);
        // The return leg lasts BobPeriod minus BobOut, about 0.617 s, so progress runs 0 to 1 and
        // back to 0 within one period and the hand never jumps.
        var progress = phase < BobOut ? phase / BobOut : (BobPeriod - phase) / 0.6166667f;
        var slide = BobOffset * Mathf.SmoothStep(0f, 1f, progress);
        // Fingertip at the landing's left edge, vertically centered.
        var fingertip = root.WorldToLocal(new Vector2(rect.xMin, rect.center.y)) - HandTip;
        hand.style.left = Mathf.Round(fingertip.x - HandWidth * 0.5f);
        hand.style.top = Mathf.Round(fingertip.y - HandHeight * 0.5f);
        hand.style.translate = new Translate(slide.x, slide.y);
    }

    int IndexOf(VisualElement element)
        => items.FindIndex(i => ReferenceEquals(i.Element, element));

    protected void SetFocus(int index, bool scrollIntoView) {
        // With no items focus becomes -1, and OnFocusChanged still runs so subclasses can clear
        // their state.
        if (items.Count == 0) { focus = -1; OnFocusChanged(); return; }
        index = Mathf.Clamp(index, 0, items.Count - 1);
        if (focus >= 0 && focus < items.Count)
            items[focus].Element.RemoveFromClassList(FocusClass);
        focus = index;
        // lastRow remembers the last non-exit item so toggling back from the exit returns there.
        if (focus != ExitIndex) lastRow = focus;
        items[focus].Element.AddToClassList(FocusClass);
        OnFocusChanged();
        if (scrollIntoView) {
            scrollPending = true;
            ScrollFocusIntoView();
        }
    }

    // The item left/right toggles to, and back from to the last other item
    // focused; the last item by default.
    protected virtual int ExitIndex => items.Count - 1;

    void Move(int delta, bool wrap) {
        if (items.Count == 0) return;
        var next = wrap
            ? (focus + delta % items.Count + items.Count) % items.Count
            : Mathf.Clamp(focus + delta, 0, items.Count - 1);
        MoveTo(next);
    }

    void MoveTo(int index) {
        if (index == focus || index < 0 || index >= items.Count) return;
        SetFocus(index, true);
        PlayHoverSound();
    }

    void ToggleExit() {
        var exit = ExitIndex;
        if (exit < 0) return;
        // lastRow is clamped because the item count can shrink after it was stored.
        MoveTo(focus == exit ? Mathf.Clamp(lastRow, 0, items.Count - 1) : exit);
    }

    void PlayHoverSound() {
        var now = Time.unscaledTime;
        // Fast repeats would otherwise play a hover sound on almost every frame.
        if (now - lastHoverSound < HoverSoundGap) return;
        lastHoverSound = now;
        AudioMenuOpener.Play(SoundType.MENU_HOVER);
    }

    // Scrolls so the focused item, margins included, lies fully inside the
    // viewport. While layout is not ready yet the request stays pending and
    // Update retries it.
    void ScrollFocusIntoView() {
        if (scroll == null || focus < 0 || focus >= items.Count) { scrollPending = false; return; }
        var element = items[focus].Element;
        // Only items laid out directly in the scroll content are scrolled to.
        if (element.hierarchy.parent != scroll.contentContainer) { scrollPending = false; return; }
        var rect = element.layout;
        var viewport = scroll.contentViewport.layout.height;
        // NaN layout means the item has not been laid out yet; scrollPending stays true so Update
        // retries next frame.
        if (float.IsNaN(rect.y) || float.IsNaN(viewport) || viewport <= 0f) return;
        scrollPending = false;
        var offset = scroll.scrollOffset.y;
        // Margins are included so a focused item's spacing stays visible at the viewport edge.
        var top = rect.y - element.resolvedStyle.marginTop;
        var bottom = rect.yMax + element.resolvedStyle.marginBottom;
        if (top < offset) offset = top;
        else if (bottom > offset + viewport) offset = bottom - viewport;
        else return;
        scroll.scrollOffset = new Vector2(scroll.scrollOffset.x, Mathf.Round(offset));
    }

    // Re-adds the input state if it was dropped, keeps the park selected, then
    // reads navigation and updates scrolling and the hand.
    protected virtual void Update() {
        if (!IsOpen) return;
        // Another state can take over input and exit this one while the panel remains open;
        // re-adding restores routing.
        if (!stateActive) InputManager.AddState(state);
        Park();
        ReadNavigation();
        if (scrollPending) ScrollFocusIntoView();
        UpdateHand();
    }

    void ReadNavigation() {
        var controls = InputManager.PlayerControls;
        if (controls == null) return;
        var pageUp = controls.UI.PageUp.WasPressedThisFrame();
        var pageDown = controls.UI.PageDown.WasPressedThisFrame();
        var nav = controls.UI.Navigate.ReadValue<Vector2>();
        if (pageUp) Move(-PageSize, false);
        if (pageDown) Move(PageSize, false);
        // Left/right toggles the exit item once per new press; up/down moves
        // on press and repeats while held.
        var horizontal = Mathf.Abs(nav.y) < Mathf.Abs(nav.x) && Mathf.Abs(nav.x) >= 0.5f
            ? (nav.x > 0 ? 1 : -1) : 0;
        if (horizontal != 0 && horizontal != heldHorizontal) ToggleExit();
        heldHorizontal = horizontal;
        var vertical = Mathf.Abs(nav.y) >= Mathf.Abs(nav.x) && Mathf.Abs(nav.y) >= 0.5f
            ? (nav.y > 0 ? -1 : 1) : 0;
        if (vertical == 0) { heldDirection = 0; return; }
        var now = Time.unscaledTime;
        if (vertical != heldDirection) {
            heldDirection = vertical;
            holdStart = now;
            nextRepeat = now + RepeatDelay;
            Move(vertical, true);
            return;
        }
        var stepped = 0;
        // Several repeats can fall due in one frame once the interval is shorter than the frame
        // time; each due step moves once.
        while (now >= nextRepeat) {
            var ramp = Mathf.Clamp01((now - holdStart - AccelDelay) / AccelRamp);
            // Squaring the ramp keeps early repeats near RepeatInterval; after AccelDelay plus
            // half of AccelRamp, at 1.1 s held, the interval is about 0.062 s, reaching
            // FastInterval at 1.6 s.
            var interval = Mathf.Lerp(RepeatInterval, FastInterval, ramp * ramp);
            // After MaxStepsPerFrame moves the schedule restarts from now, so a long frame drops
            // the backlog instead of paying it off over the next frames.
            if (stepped == MaxStepsPerFrame) { nextRepeat = now + interval; break; }
            nextRepeat += interval;
            // Repeats clamp at the ends while the first press wraps, so holding stops at the first
            // or last item rather than cycling.
            Move(vertical, false);
            stepped++;
        }
    }

    // Cancel closes, Action activates the focused item (not on the frame the
    // panel opened), and L1/R1 page through the items.
    void ReceiveInput(InputAction action) {
        var shop = InputManager.PlayerControls.ShopActions;
        if (action == shop.Cancel) {
            AudioMenuOpener.Play(SoundType.MENU_BACK);
            Close();
            return;
        }
        // The press that opened the panel can arrive on the same frame, which would activate the
        // first item at once.
        if (action == shop.Action && Time.frameCount != openFrame && focus >= 0 && focus < items.Count) {
            items[focus].Activate?.Invoke();
            return;
        }
        if (action == shop.L1) {
            Move(-PageSize, false);
            return;
        }
        if (action == shop.R1) Move(PageSize, false);
    }

    /// Input state that routes actions to the panel while it is open.
    class ModalInputState : InputStateBase {
        readonly ClassicModalPanel panel;

        public ModalInputState(GameObject gameObject, ClassicModalPanel panel) : base(gameObject) {
            this.panel = panel;
            // A strong entry state takes input over the states beneath it.
            IsStrongEnter = true;
        }

        public override void Enter() => panel.stateActive = true;
        public override void Exit() => panel.stateActive = false;
        public override bool ReceiveInput(InputAction inputAction) {
            panel.ReceiveInput(inputAction);
            // Returning true consumes every action while the panel is open, so nothing beneath
            // receives it.
            return true;
        }
    }
}
