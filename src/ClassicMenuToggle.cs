/*
 * Draws a UI Toolkit card exactly over this GameObject's RectTransform and flips
 * ClassicTooltips.Preference when the card is clicked or submitted. Each frame LateUpdate first
 * runs Place, which positions the card and hides the whole document while the menu screen is
 * covered. While the card is shown, the dissolve value moves toward 1 or 0 to follow the
 * preference. That value is published as the global _ClassicDissolve float, which ClassicMenuSkin
 * reads to hide its wood. It also reveals a grid of cells, each at its own threshold. The optional
 * stage animates curtains, spotlight and die from the same preference and hover state.
 */
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UIElements;

//The classic-tooltips switch: a plank sign with its label and a check box, drawn in a UI
//Toolkit document laid over the base screen's button row. Switching dissolves the sign into
//the old plate cell by cell (and back), optionally with a little stage above it: curtains,
//a spotlight and a rolling die.
[RequireComponent(typeof(UIDocument))]
public class ClassicMenuToggle : MonoBehaviour, ISubmitHandler, ISelectHandler, IDeselectHandler
{
    private const string LabelKey = "menuOptionClassicShop";
    private const string FontPhrase = "MainFont";
    private const string HoverClass = "jk-mt--hover";
    private const string CheckedClass = "jk-mt--checked";
    private const string OldClass = "jk-mt--old";
    private const string ThinFontClass = "jk-mt-label--thin";
    private const float LabelSize = 14f;
    private const float LabelSizeSmall = 11f;  //for labels that don't fit the plank
    private const int SignWidth = 130;
    private const int SignHeight = 35;
    private const int Cell = 5;          //the dissolve cells' size in pixels
    private const float DissolveTime = 0.7f;
    private const float DissolveSweep = 0.6f;   //how much the left-to-right order weighs against the noise
    private const float CurtainTravel = 34f;
    private const float PeekTravel = 4f;
    private const float CurtainTime = 0.3f;
    private const int LightSteps = 4;          //the spotlight fades in this many steps
    private const float LightTime = 0.2f;
    private const int RollFrames = 6;
    private const float RollFrameTime = 0.07f;
    private const float RollHop = 3f;
    private const float IdleRollMin = 2.5f;
    private const float IdleRollMax = 5f;

    [Tooltip("The menu's own screen: the card shows only while it's the top one")]
    [SerializeField] private NavigationManager menuScreen;
    [Header("Sign (existing sprites)")]
    [SerializeField] private Sprite plank;
    [SerializeField] private Sprite plankHover;
    [Tooltip("The old shop's Continue plate (spr_9slice_button_gray)")]
    [SerializeField] private Sprite oldPlate;
    [SerializeField] private Sprite box;
    [SerializeField] private Sprite boxHover;
    [SerializeField] private Sprite checkmark;
    [Header("Stage (parked; the old shop's sprites)")]
    [Tooltip("Show the little stage above the sign. Off: the RectTransform should be just the sign")]
    [SerializeField] private bool showStage;
    [SerializeField] private Sprite windowFrame;
    [SerializeField] private Sprite bricks;
    [SerializeField] private Sprite spotlight;
    [SerializeField] private Sprite pedestal;
    [SerializeField] private Sprite curtain;
    [SerializeField] private Sprite[] dieFrames;

    private VisualElement root;
    private VisualElement card;
    private VisualElement sign;
    private VisualElement[] plankParts;
    private VisualElement boxElement;
    private VisualElement check;
    private Label label;
    private readonly List<VisualElement> cells = new List<VisualElement>();
    private float[] cellThreshold;          //each cell's own moment in the shared dissolve
    private bool[] cellShown;
    private static readonly int DissolveId = Shader.PropertyToID("_ClassicDissolve");
    private static readonly int DissolveSeedId = Shader.PropertyToID("_ClassicDissolveSeed");
    private VisualElement lightElement;
    private VisualElement prop;
    private VisualElement curtainLeft;
    private VisualElement curtainRight;
    private Canvas canvas;
    private Selectable selectable;
    private bool hovered, selected;
    private bool shown;   //whether the card is currently drawn
    private TMP_FontAsset labelFont;
    private float dissolve;           //1: the classic look fully shown
    private float curtainOpen;
    private float peek;
    private float lightLevel;
    private int rollFrame = -1;       //a roll in progress: its frame, -1 when idle
    private float rollTimer;
    private int dieFace;
    private float nextIdleRoll;

    /// <summary>
    /// The preference is read afresh on every use, so a change made elsewhere is picked up too:
    /// AnimateDissolve simply starts moving toward the new target on the next frame.
    /// </summary>
    private bool On { get { return ClassicTooltips.Preference; } }
    private bool Lit { get { return hovered || selected; } }

    private void Awake()
    {
        selectable = GetComponent<Selectable>();
        // Either reference may end up null; Place checks the selectable before use, and a null
        // canvas is treated like an overlay canvas.
        canvas = GetComponentInParent<Canvas>()?.rootCanvas;
    }

    private void OnEnable()
    {
        root = GetComponent<UIDocument>().rootVisualElement;
        card = root.Q<VisualElement>("mt-card");
        sign = root.Q<VisualElement>("mt-plank");
        plankParts = new[] { root.Q<VisualElement>("mt-plank-left"), root.Q<VisualElement>("mt-plank-right") };
        boxElement = root.Q<VisualElement>("mt-box");
        check = root.Q<VisualElement>("mt-check");
        label = root.Q<Label>("mt-label");
        check.style.backgroundImage = new StyleBackground(checkmark);
        BuildCells(root.Q<VisualElement>("mt-dissolve"));
        SetUpStage();

        // Pointer enter and leave drive the hover half of Lit, and a click flips the setting just
        // as submit does.
        sign.RegisterCallback<PointerEnterEvent>(_ => { hovered = true; Refresh(); });
        sign.RegisterCallback<PointerLeaveEvent>(_ => { hovered = false; Refresh(); });
        sign.RegisterCallback<ClickEvent>(_ => Flip());
        label.RegisterCallback<GeometryChangedEvent>(_ => FitLabel());
        // Paired with the removal in OnDisable, so a disabled toggle does not relabel itself.
        LeanLocalization.OnLocalizationChanged += UpdateText;

        hovered = false;
        // The field is set to true first, so if the screen is already covered, Place sees a change
        // and hides the document at once.
        shown = true;
        // Enabling jumps straight to the resting look instead of playing a dissolve.
        Snap();
        UpdateText();
        Refresh();
        Place();
    }

    private void OnDisable()
    {
        LeanLocalization.OnLocalizationChanged -= UpdateText;
    }

    private void LateUpdate()
    {
        // Place runs even while hidden, so it can notice when the cover goes away. Animation is
        // skipped while hidden, and Snap then jumps to the resting state on reappearing.
        Place();
        if (!shown) return;
        // Unscaled time keeps the animation running when Time.timeScale is zero.
        AnimateDissolve(Time.unscaledDeltaTime);
        if (showStage) AnimateStage(Time.unscaledDeltaTime);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Flip();
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Keyboard or gamepad selection lights the sign the same way hover does, through Lit.
        selected = true;
        Refresh();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        selected = false;
        Refresh();
    }

    private void Flip()
    {
        if (!shown) return; //unpressable while covered (submit bypasses the document's hidden display)
        ClassicTooltips.Preference = !On;
        AudioMenuOpener.Play(Data.SoundType.HamburgerOpen);
        // New noise is drawn on both directions of the switch. The stage's die only rolls when the
        // setting is turned on.
        ShuffleCells();
        if (On && showStage) StartRoll();
        Refresh();
    }

    //Plank and box sprites per hover, classes per state for the stylesheet.
    private void Refresh()
    {
        // Guards calls that arrive before OnEnable has looked the elements up, such as a select
        // event.
        if (card == null) return;
        bool lit = Lit;
        foreach (VisualElement part in plankParts)
        {
            // Falls back to the plain plank when no hover sprite is assigned; the box works the
            // same way.
            part.style.backgroundImage = new StyleBackground(lit && plankHover ? plankHover : plank);
        }
        boxElement.style.backgroundImage = new StyleBackground(lit && boxHover ? boxHover : box);
        card.EnableInClassList(HoverClass, lit);
        card.EnableInClassList(CheckedClass, On);
    }

    //Jumps straight to the resting state of the current setting.
    private void Snap()
    {
        dissolve = On ? 1f : 0f;
        DrawDissolve();
        if (showStage) SnapStage();
    }

    //Splits the sign into cells, each holding its own piece of the old plate.
    private void BuildCells(VisualElement layer)
    {
        layer.Clear();
        cells.Clear();
        // With 130×35 pixels and 5-pixel cells this gives 26 columns and 7 rows, 182 cells, each
        // placed at (col*5, row*5).
        int imageWidth = Mathf.CeilToInt(SignWidth / (float)Cell);
        int imageHeight = Mathf.CeilToInt(SignHeight / (float)Cell);
        for (int row = 0; row < imageHeight; row++)
        {
            for (int col = 0; col < imageWidth; col++)
            {
                VisualElement cell = new VisualElement { pickingMode = PickingMode.Ignore };
                cell.AddToClassList("jk-mt-cell");
                cell.style.left = col * Cell;
                cell.style.top = row * Cell;
                cell.style.width = Cell;
                cell.style.height = Cell;
                cell.style.display = DisplayStyle.None;
                // The column as a fraction: 0 for the first column, 1 for column 25. Max(1, ...)
                // avoids a zero divisor for a single column. ShuffleCells uses it when no panel
                // width is known.
                cell.userData = col / (float)Mathf.Max(1, imageWidth - 1);
                //the whole plate, shifted so that this cell shows its own part of it
                VisualElement platePiece = new VisualElement { pickingMode = PickingMode.Ignore };
                platePiece.AddToClassList("jk-mt-oldplate");
                // For the cell at column 3, row 2, the plate is shifted by (-15, -10), so the
                // plate's area starting at (15, 10) lines up with that cell.
                platePiece.style.left = -col * Cell;
                platePiece.style.top = -row * Cell;
                platePiece.style.backgroundImage = new StyleBackground(oldPlate);
                cell.Add(platePiece);
                layer.Add(cell);
                cells.Add(cell);
            }
        }
        cellThreshold = new float[cells.Count];
        cellShown = new bool[cells.Count];
        // Fills the thresholds at once, so DrawDissolve has values before any flip.
        ShuffleCells();
    }

    //Each dissolve gets its own noise, the cells ordered roughly left to right.
    private void ShuffleCells()
    {
        // The seed is set before the null check, so the shader gets fresh noise even when no cells
        // exist yet.
        Shader.SetGlobalFloat(DissolveSeedId, Random.Range(0f, 100f));
        if (cellThreshold == null) return;
        // The panel width and the card's inline left (written by Place) put each cell on a
        // screen-wide scale. The sweep then lines up with the cell's position across the whole
        // row, not just the sign.
        float rowWidth = root?.panel != null ? root.panel.visualTree.layout.width : 0f;
        float signLeft = card != null && card.style.left.keyword == StyleKeyword.Undefined ? card.style.left.value.value : 0f;
        for (int i = 0; i < cells.Count; i++)
        {
            float left = signLeft + cells[i].style.left.value.value + IdleRollMin;
            float t = rowWidth > 0f ? Mathf.Clamp01(left / rowWidth) : (float)cells[i].userData;
            // Example: Random.value 0.2 and t 0.5 give Lerp 0.38, then 0.38*0.98+0.01 = 0.3824.
            // Every threshold lies in [0.01, 0.99], so no cell shows at dissolve 0.
            cellThreshold[i] = Mathf.Lerp(Random.value, t, DissolveSweep) * 0.98f + 0.01f;
        }
    }

    private void AnimateDissolve(float dt)
    {
        float target = On ? 1f : 0f;
        if (Mathf.Approximately(dissolve, target)) return;
        // Moves 1/0.7 per second, so a full sweep takes 0.7 s. A flip mid-sweep reverses from the
        // current value rather than restarting.
        dissolve = Mathf.MoveTowards(dissolve, target, dt / DissolveTime);
        DrawDissolve();
    }

    //Shows the cells the dissolve has passed; at the end the plank is hidden and the card wears the old class.
    private void DrawDissolve()
    {
        // Published on every draw, including Snap; ClassicMenuSkin hides its wood once this
        // reaches 1.
        Shader.SetGlobalFloat(DissolveId, dissolve);
        if (cellShown == null) return;
        for (int i = 0; i < cells.Count; i++)
        {
            // This local shadows the card's shown field. The >= 1 test makes sure every cell is up
            // at the very end.
            bool shown = dissolve > cellThreshold[i] || dissolve >= 1f;
            // Display is only written when a cell's state changes, not every frame.
            if (shown != cellShown[i])
            {
                cellShown[i] = shown;
                cells[i].style.display = shown ? DisplayStyle.Flex : DisplayStyle.None;
            }
        }
        foreach (VisualElement part in plankParts)
        {
            part.style.visibility = dissolve >= 1f ? Visibility.Hidden : Visibility.Visible;
        }
        card.EnableInClassList(OldClass, dissolve >= 1f);
    }

    //The stage: window frame, bricks, pedestal, spotlight, curtains and the die prop.
    private void SetUpStage()
    {
        VisualElement window = root.Q<VisualElement>("mt-window");
        // Without the stage the stage fields stay null, and DrawStage stops at its check of
        // curtainLeft.
        window.style.display = showStage ? DisplayStyle.Flex : DisplayStyle.None;
        if (!showStage) return;
        lightElement = root.Q<VisualElement>("mt-light");
        prop = root.Q<VisualElement>("mt-prop");
        curtainLeft = root.Q<VisualElement>("mt-curtain-left");
        curtainRight = root.Q<VisualElement>("mt-curtain-right");
        window.style.backgroundImage = new StyleBackground(windowFrame);
        root.Q<VisualElement>("mt-bricks").style.backgroundImage = new StyleBackground(bricks);
        root.Q<VisualElement>("mt-pedestal").style.backgroundImage = new StyleBackground(pedestal);
        lightElement.style.backgroundImage = new StyleBackground(spotlight);
        curtainLeft.style.backgroundImage = new StyleBackground(curtain);
        curtainRight.style.backgroundImage = new StyleBackground(curtain);
    }

    private void SnapStage()
    {
        curtainOpen = On ? 1f : 0f;
        peek = 0f;
        lightLevel = On ? 1f : 0f;
        rollFrame = -1;
        dieFace = 0;
        nextIdleRoll = Time.unscaledTime + Random.Range(IdleRollMin, IdleRollMax);
        DrawStage();
    }

    private void AnimateStage(float dt)
    {
        // The curtains take 0.3 s to travel. While the sign is lit and the setting is off, peek
        // rises over 0.15 s to open them a crack.
        curtainOpen = Mathf.MoveTowards(curtainOpen, On ? 1f : 0f, dt / CurtainTime);
        peek = Mathf.MoveTowards(peek, Lit && !On ? 1f : 0f, dt / 0.15f);
        //the spotlight fades in only once the curtains are mostly apart, and goes out at once
        float lightTarget = On && curtainOpen > DissolveSweep ? 1f : 0f;
        // Rises over 0.2 s but drops to the target in a single step.
        lightLevel = lightTarget > lightLevel ? Mathf.MoveTowards(lightLevel, 1f, dt / LightTime) : lightTarget;
        if (rollFrame >= 0)
        {
            rollTimer += dt;
            // The loop catches up on long frames. With dt 0.15, two die frames advance and 0.01 s
            // stays on the timer.
            while (rollFrame >= 0 && rollTimer >= RollFrameTime)
            {
                rollTimer -= RollFrameTime;
                rollFrame++;
                // Max(1, ...) keeps the modulo valid when there are no die frames.
                dieFace = (dieFace + 1) % Mathf.Max(1, dieFrames.Length);
                // Six frames at 0.07 s make a 0.42 s roll. The next idle roll is then scheduled
                // 2.5 to 5 s later.
                if (rollFrame >= RollFrames) //roll finished
                {
                    rollFrame = -1;
                    nextIdleRoll = Time.unscaledTime + Random.Range(IdleRollMin, IdleRollMax);
                }
            }
        }
        else if (On && curtainOpen >= 1f && Time.unscaledTime >= nextIdleRoll)
        {
            StartRoll();
        }
        DrawStage();
    }

    private void StartRoll()
    {
        rollFrame = 0;
        rollTimer = 0f;
    }

    private void DrawStage()
    {
        if (curtainLeft == null) return;
        // An ease-out curve: at curtainOpen 0.5 it gives (1-0.25)*34 = 25.5, rounded to 26 px. A
        // full peek with closed curtains gives 4 px.
        float travel = Mathf.Round((1f - (1f - curtainOpen) * (1f - curtainOpen)) * CurtainTravel + peek * PeekTravel);
        curtainLeft.style.translate = new Translate(-travel, 0f);
        curtainRight.style.translate = new Translate(travel, 0f);
        // Quantised into quarters, so the light steps through 0, 0.25, 0.5, 0.75 and 1.
        lightElement.style.opacity = Mathf.Floor(lightLevel * LightSteps) / LightSteps;
        if (dieFrames != null && dieFrames.Length > 0) prop.style.backgroundImage = new StyleBackground(dieFrames[dieFace % dieFrames.Length]);
        float hop = 0f;
        if (rollFrame >= 0)
        {
            // A sine arch over the roll's progress. At frame 3 with no extra time it gives
            // sin(π/2)*3 = 3 px, and 0 at the start and end.
            hop = Mathf.Round(Mathf.Sin((rollFrame + rollTimer / RollFrameTime) / RollFrames * Mathf.PI) * RollHop);
        }
        prop.style.translate = new Translate(0f, -hop);
    }

    private void UpdateText()
    {
        if (label == null) return;
        // Falls back to "Classic Shop" when the phrase has no translation, and always shows the
        // text upper-cased.
        label.text = LeanLocalization.GetTranslationText(LabelKey, "", "Classic Shop", true).ToUpperInvariant();
        //The label takes the language's main font; non-troika fonts get the thin class
        TMP_FontAsset font = LeanLocalization.GetTranslation(FontPhrase)?.Data as TMP_FontAsset;
        // Only switches the font when the language's font changes and has a source font file.
        // labelFont remembers the last one applied.
        if (font && font != labelFont && font.sourceFontFile)
        {
            labelFont = font;
            label.style.unityFontDefinition = FontDefinition.FromFont(font.sourceFontFile);
            label.EnableInClassList(ThinFontClass, !font.name.Contains("troika"));
        }
        label.style.fontSize = LabelSize;
        // Resets to full size, then defers fitting until layout has given the label a real size.
        label.schedule.Execute(FitLabel);
    }

    //Uses the full label size if the text fits its box without breaking a word, the small size otherwise.
    private void FitLabel()
    {
        float textWidth = label.contentRect.width;
        if (textWidth < 20f) return; //not laid out yet
        label.style.fontSize = LabelSize;
        // Measures the wrapped height at full size against the box height, with 0.5 px of slack.
        bool fits = label.MeasureTextSize(label.text, textWidth, VisualElement.MeasureMode.AtMost, 0f, VisualElement.MeasureMode.Undefined).y <= label.contentRect.height + 0.5f;
        //Long words must fit on their own line
        foreach (string word in label.text.Split(' '))
        {
            // Each word is measured unwrapped; a word wider than the box forces the small size.
            // Words are split on spaces only.
            if (fits && label.MeasureTextSize(word, 0f, VisualElement.MeasureMode.Undefined, 0f, VisualElement.MeasureMode.Undefined).x > textWidth + 0.5f) fits = false;
        }
        label.style.fontSize = fits ? LabelSize : LabelSizeSmall;
    }

    //Shown exactly where this RectTransform is, and only while the menu screen isn't covered.
    private void Place()
    {
        if (root?.panel == null) return;
        bool shown = !Covered();
        if (shown != this.shown)
        {
            this.shown = shown;
            root.style.display = shown ? DisplayStyle.Flex : DisplayStyle.None;
            if (selectable) selectable.enabled = shown;
            if (!shown) hovered = false;
            else Snap();
            Refresh();
        }
        if (!shown) return;
        RectTransform rt = (RectTransform)transform;
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        // WorldToScreenPoint needs a null camera for overlay canvases and the canvas camera
        // otherwise.
        Camera cam = canvas && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        // Unity's corner order makes corners[1] the top-left and corners[3] the bottom-right.
        // After the y flip into panel space they give the card's left/top and its right/bottom
        // edges.
        Vector2 bottomLeft = ToPanel(RectTransformUtility.WorldToScreenPoint(cam, corners[1]));
        Vector2 topRight = ToPanel(RectTransformUtility.WorldToScreenPoint(cam, corners[3]));
        card.style.left = Mathf.Round(bottomLeft.x);
        card.style.top = Mathf.Round(bottomLeft.y);
        card.style.width = Mathf.Round(topRight.x - bottomLeft.x);
        card.style.height = Mathf.Round(topRight.y - bottomLeft.y);
    }

    private Vector2 ToPanel(Vector2 screen)
    {
        // Screen coordinates grow upward and panel coordinates downward, so y is flipped against
        // Screen.height first.
        return RuntimePanelUtils.ScreenToPanel(root.panel, new Vector2(screen.x, Screen.height - screen.y));
    }

    private bool Covered()
    {
        if (menuScreen)
        {
            List<NavigationManager> screens = NavigationManager.OpenedScreens;
            // The last entry is the top screen. An empty list, or no menuScreen at all, does not
            // count as covered.
            if (screens.Count > 0 && screens[screens.Count - 1] != menuScreen) return true;
        }
        // Any listed object active in the hierarchy also hides the card. Null entries are skipped.
        foreach (GameObject overlay in hideWhileOpen)
        {
            if (overlay && overlay.activeInHierarchy) return true;
        }
        return false;
    }

    [Tooltip("While any of these is active in the hierarchy the card is hidden (it would draw over it)")]
    [SerializeField] private List<GameObject> hideWhileOpen = new List<GameObject>();
}
