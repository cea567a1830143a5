/*
 * Places one controller-navigation cursor over a UI object and shows hotkey option rows beside it.
 * ControllerCursorSelector is a scene singleton that instantiates its pointerRef prefab on
 * request, keeps every spawned cursor in a shared list, and destroys the previous active cursor
 * before making a new one. CursorController builds its option rows in SetUp from (sprite,
 * translation key) pairs, keeps them on screen in classic-tooltip scenes, and follows the
 * EventSystem's current selection in Refresh. The two classes each hold a separate static
 * activeCursor: the selector's is set in RequestCursor, while CursorController's is set only in
 * SetUp and is read by RefreshActiveForWhitelist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;
using UnityEngine.EventSystems;
using System.Linq;

public class ControllerCursorSelector : MonoBehaviour
{
    private static List<CursorController> cursors = new List<CursorController>();
    static bool disableCursor = false;
    static ControllerCursorSelector Instance;
    [SerializeField] CursorController pointerRef;
    static CursorController activeCursor;
    /// <summary>
    /// The first instance to wake becomes the singleton, and any later copy destroys its own
    /// GameObject. RequestCursor reads Instance.pointerRef, so one of these must be awake in the
    /// scene before a cursor is requested.
    /// </summary>
    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public static CursorController RequestCursor(GameObject requesterGameobject)
    {
        return RequestCursor(requesterGameobject, Vector3.zero);
    }
    public static CursorController RequestCursor(GameObject requesterGameobject, Vector3 offset)
    {
        if (disableCursor)
        {
            return null;
        }
        if (InputManager.IsMouseActive)
        {
            return null;
        }
        // Only one cursor is live through this path: the previous one is removed from the list and
        // destroyed before the new one is built. After DismissAll the old reference still points
        // at a destroyed object, which tests false here, so dismissal is skipped.
        if (activeCursor)
        {
            DismissCursor(activeCursor);
            activeCursor = null;
        }
        // The cursor spawns at the requester's position plus the offset, as the requester's child.
        // It is reparented just below, so the scale is reset afterwards to undo whatever the old
        // parent's scale did to it.
        CursorController newCursor = GameObject.Instantiate(Instance.pointerRef, requesterGameobject.transform.position + offset, Quaternion.identity, requesterGameobject.transform);
        newCursor.Owner = requesterGameobject;
        // Move it under the top-most ancestor canvas so it renders above its siblings, then reset the scale.
        newCursor.transform.SetParent(GetCanvasRoot(newCursor.transform) ?? newCursor.transform);
        newCursor.transform.SetAsLastSibling();
        newCursor.transform.localScale = Vector3.one;
        newCursor.gameObject.SetActive(true);
        cursors.Add(newCursor);
        activeCursor = newCursor;
        return newCursor;
    }

    /// <summary>
    /// Climbs the parent chain and overwrites currentCanvas at every Canvas it passes, so the
    /// result is the outermost Canvas ancestor, or null if there is none. For example, with
    /// RootCanvas &gt; Panel(Canvas) &gt; Button &gt; cursor, it records Panel first and then
    /// RootCanvas.
    /// </summary>
    static Transform GetCanvasRoot(Transform transformRef, Transform currentCanvas = null)
    {
        if (transformRef.parent == null)
        {
            return currentCanvas;
        }
        if (transformRef.parent.TryGetComponent<Canvas>(out var canvas))
        {
            return GetCanvasRoot(transformRef.parent, transformRef.parent);
        }
        else
        {
            return GetCanvasRoot(transformRef.parent, currentCanvas);
        }
    }

    /// <summary>
    /// Null or already destroyed cursors are ignored. Destroy takes effect at the end of the frame,
    /// but the list entry is removed at once.
    /// </summary>
    public static void DismissCursor(CursorController oldCursor)
    {
        if (!oldCursor)
        {
            return;
        }
        cursors.Remove(oldCursor);
        Destroy(oldCursor.gameObject);
    }

    /// <summary>
    /// Destroys every tracked cursor that still exists and empties the list. Entries that were
    /// already destroyed test false and are skipped.
    /// </summary>
    public static void DismissAll()
    {
        foreach (CursorController cursor in cursors)
        {
            if (cursor)
            {
                Destroy(cursor.gameObject);
            }
        }
        cursors.Clear();
    }
}

public class CursorController : MonoBehaviour
{
    [SerializeField] GameObject optionEntryRef;
    [SerializeField] Transform optionEntryParent;
    /// <summary>
    /// Local position of the options column as laid out in the prefab. Reset restores it, and
    /// KeepOptionsOnScreen mirrors around it.
    /// </summary>
    Vector3 originalParentPos;
    CanvasGroup hotkeyCanvasGroup;
    public static CursorController activeCursor;
    public GameObject Owner;
    public List<(Sprite, string)> CurrentOptions = new List<(Sprite, string)>();
    public bool HideCursorOptions;
    /// <summary>
    /// Applied as the layout's top padding on every SetUp.
    /// </summary>
    public int TopPadding = -60;

    /// <summary>
    /// Requires optionEntryParent to carry a CanvasGroup. The rows start hidden while a tutorial
    /// runs and blocks inputs, and after that the tutorial event drives their alpha until OnDestroy
    /// unsubscribes.
    /// </summary>
    void Awake()
    {
        originalParentPos = optionEntryParent.localPosition;
        hotkeyCanvasGroup = optionEntryParent.GetComponent<CanvasGroup>();
        TutorialManager.OnCursorOptionsVisibilityChanged += SetHotkeyAlpha;
        if (TutorialManager.IsRunning && !TutorialManager.canUseInputsWhileTutorial)
        {
            hotkeyCanvasGroup.alpha = 0;
        }
        else
        {
            hotkeyCanvasGroup.alpha = 1;
        }
    }

    void OnDestroy()
    {
        TutorialManager.OnCursorOptionsVisibilityChanged -= SetHotkeyAlpha;
    }

    void SetHotkeyAlpha(bool visible)
    {
        hotkeyCanvasGroup.alpha = visible ? 1 : 0;
    }

    // Clears the active cursor's options when TutorialFlow does not allow its owner.
    public static void RefreshActiveForWhitelist()
    {
        if (activeCursor != null && !TutorialFlow.IsCursorAllowed(activeCursor.Owner))
        {
            activeCursor.Reset();
        }
    }
    public void SetOffSetParentOptionsTooltip()
    {
        VerticalLayoutGroup layoutGroup = optionEntryParent.GetComponent<VerticalLayoutGroup>();
        // A negative left padding pulls every row 150 units to the left of the column's own rect.
        layoutGroup.padding.left = -150;
    }
    public void HandLeftOfftset()
    {
        transform.localPosition = new Vector3(transform.localPosition.x - 8, transform.localPosition.y - 8, transform.localPosition.z);
    }

    // The hand image.
    RectTransform hand;
    RectTransform Hand
    {
        get
        {
            // The child named "Image" is looked up once and then cached. If it is destroyed, the
            // Unity null check fails and the lookup runs again.
            return hand ? hand : (hand = transform.Find("Image") as RectTransform);
        }
    }

    // Mirror the hand to face left: flip its scale and mirror its anchored position.
    public void MirrorHand()
    {
        RectTransform hand = Hand;
        // A negative x scale means the hand is already mirrored, so repeated calls cannot flip it
        // back.
        if (!hand || hand.localScale.x < 0) return;

        Vector2 anchored = hand.anchoredPosition;
        hand.anchoredPosition = new Vector2(-anchored.x, anchored.y);
        hand.localScale = new Vector3(-hand.localScale.x, hand.localScale.y, hand.localScale.z);
    }

    // Right edge of the hand in world space. Falls back to the transform position when there
    // is no hand to measure.
    public float HandRightWorldX()
    {
        RectTransform hand = Hand;
        if (!hand) return transform.position.x;
        Vector3[] corners = new Vector3[4];
        hand.GetWorldCorners(corners);
        // With a mirrored (negative-scale) hand, the left and right corners swap, so taking the
        // maximum gives the right edge either way.
        return Mathf.Max(corners[0].x, corners[2].x);
    }

    public void SetUp(List<(Sprite, string)> options)
    {
        // When options are hidden or the tutorial rejects the owner, the old rows and
        // CurrentOptions stay untouched.
        if (HideCursorOptions || !TutorialFlow.IsCursorAllowed(Owner)) return;
        VerticalLayoutGroup verticalLayoutGroup = optionEntryParent.GetComponent<VerticalLayoutGroup>();
        verticalLayoutGroup.padding.top = TopPadding;
        // CurrentOptions is set before Reset runs because KeepOptionsOnScreen uses its count to
        // tell new rows from the old ones that are still waiting to be destroyed.
        CurrentOptions = options;
        Reset();
        foreach ((Sprite, string) option in options)
        {
            (Sprite sprite, string argName) = option;
            GameObject go = Instantiate(optionEntryRef, optionEntryParent);
            go.GetComponentInChildren<Image>().sprite = sprite;
            go.GetComponentInChildren<TMP_Text>().text = LeanLocalization.GetTranslationText(argName, "", argName, true);
            go.SetActive(true);
        }
        if (Owner && ClassicTooltips.IsClassicScene(Owner.scene))
            KeepOptionsOnScreen();
        activeCursor = this;
        if (EventSystem.current == null) return;
        // Remembers which selection these options were built for.
        currentTarget = EventSystem.current.currentSelectedGameObject;
    }

    // When the options column passes the right edge of the screen, move it to the left of the
    // hand and mirror its strips; then slide it vertically back inside the screen.
    void KeepOptionsOnScreen()
    {
        RectTransform options = (RectTransform)optionEntryParent;
        Canvas canvas = GetComponentInParent<Canvas>();
        // The root canvas is used so that its render mode and scale factor govern the screen
        // conversions.
        if (!canvas || options.childCount == 0) return;
        canvas = canvas.rootCanvas;
        Camera overlayCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        float s = canvas.scaleFactor;
        // s converts screen pixels into canvas units for the vertical shift below, so a zero scale
        // would divide by zero.
        if (s <= 0) return;

        // Children destroyed by Reset() remain until the end of the frame: hide the extras first.
        for (int i = 0; i < options.childCount - CurrentOptions.Count; i++)
            options.GetChild(i).gameObject.SetActive(false);

        // The layout is rebuilt now so the rects measured below reflect only the new rows.
        LayoutRebuilder.ForceRebuildLayoutImmediate(options);

        if (ScreenBounds(overlayCamera).xMax > Screen.width)
        {
            // This mirrors the column around the cursor's local origin. With an original x of 100,
            // width 200 and pivot 0, the column spans 100 to 300; pivotX becomes -100 and
            // position.x becomes -300, so it now spans -300 to -100.
            float pivotX = -(originalParentPos.x - options.rect.width * options.pivot.x);
            Vector3 position = options.localPosition;
            position.x = pivotX - options.rect.width * (1 - options.pivot.x);
            options.localPosition = position;

            // The block now extends left: mirror each strip so it keeps lining up with the text.
            foreach (RectTransform strip in optionEntryParent)
            {
                if (!strip.gameObject.activeSelf) continue;
                float width = strip.rect.width;
                foreach (RectTransform slotChild in strip)
                {
                    Vector2 anchored = slotChild.anchoredPosition;
                    // Each child's x position within its strip is reflected. In a 300-wide strip,
                    // an icon at 20 moves to 280.
                    anchored.x = width - anchored.x;
                    slotChild.anchoredPosition = anchored;
                }
                // Align the labels to the right.
                foreach (TMP_Text label in strip.GetComponentsInChildren<TMP_Text>(true))
                    label.horizontalAlignment = HorizontalAlignmentOptions.Right;
            }
        }

        // Slide the whole options block vertically back inside the screen.
        Rect bounds = ScreenBounds(overlayCamera);
        // Bounds are measured again after any horizontal move. A positive shift moves the column
        // up and a negative one moves it down. For example, a yMax of 1100 on a 1080-pixel screen
        // gives -20 pixels, which is -10 canvas units at a scale of 2.
        float verticalOverflow = bounds.yMax > Screen.height ? Screen.height - bounds.yMax
            : bounds.yMin < 0 ? -bounds.yMin : 0;
        if (verticalOverflow != 0) options.localPosition += new Vector3(0, verticalOverflow / s, 0);
    }

    /// <summary>
    /// Returns the screen-space box around the active strips. With no active strips, the min values
    /// stay at MaxValue and the max values at MinValue, so both overflow checks fail and nothing
    /// moves.
    /// </summary>
    Rect ScreenBounds(Camera cam)
    {
        Vector3[] corners = new Vector3[4];
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (RectTransform strip in optionEntryParent)
        {
            if (!strip.gameObject.activeSelf) continue;
            strip.GetWorldCorners(corners);
            foreach (Vector3 world in corners)
            {
                Vector2 screen = RectTransformUtility.WorldToScreenPoint(cam, world);
                minX = Mathf.Min(minX, screen.x);
                maxX = Mathf.Max(maxX, screen.x);
                minY = Mathf.Min(minY, screen.y);
                maxY = Mathf.Max(maxY, screen.y);
            }
        }
        return Rect.MinMaxRect(minX, minY, maxX, maxY);
    }

    public GameObject currentTarget;
    /// <summary>
    /// Converts the selected object's world position to a screen point using its own canvas camera,
    /// then to a local point in that canvas's rect, and uses the result as the cursor's anchored
    /// position. It stops when nothing is selected or the selection has no Canvas ancestor.
    /// </summary>
    public void Refresh()
    {
        if (HideCursorOptions) return;
        if (EventSystem.current == null) return;
        currentTarget = EventSystem.current.currentSelectedGameObject;
        if (currentTarget == null) return;
        RectTransform currentTransform = currentTarget.transform as RectTransform;
        RectTransform cursorTransform = gameObject.transform as RectTransform;
        Canvas currentTargetCanvas = currentTransform.GetComponentInParent<Canvas>();
        if (currentTargetCanvas == null) return;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(currentTargetCanvas.worldCamera, currentTransform.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(currentTargetCanvas.transform as RectTransform, screenPoint, currentTargetCanvas.worldCamera, out Vector2 localPointAnchored);
        cursorTransform.anchoredPosition = localPointAnchored;
    }

    /// <summary>
    /// Puts the column back at its prefab position and queues every row for destruction. The rows
    /// stay children until the end of the frame, and CurrentOptions is not cleared.
    /// </summary>
    public void Reset()
    {
        if (optionEntryParent == null)
        {
            return;
        }
        optionEntryParent.localPosition = originalParentPos;
        foreach (Transform transform in optionEntryParent)
        {
            Destroy(transform.gameObject);
        }
    }
}
