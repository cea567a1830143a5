/*
 * Drives the shop's sell Maw. It shows what a drag will return in gold and tokens, raises the Maw
 * while a sellable object is dragged, and passes drops on to ShopSellPoint. A drag start
 * (StartDragHero, StartDragItem or StartDragSellableObject) fills the gain labels and starts
 * AnimControl. AnimControl launches DragCheck, InsideCheck and MoveUpAnim as coroutines, which
 * coordinate through the flags dragFlag, insideShopFlag, animLock and moveUpFlag. The rework Maw
 * moves by tweening its Y pivot between pivotTarget and pivotBase. The classic variant skips that
 * movement, shows a sale tooltip while something is dragged over it, and chomps harder in
 * Omnomnom.
 */
using DG.Tweening;
using Lean.Localization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/*
 * Script that is visual in Label behind maw
 * Serves to animate the Maw to down and up position
 * Handles dropping inside the box
 * Handles entering the Maw by dragging
 */
public class ShopSellVisual :  MonoBehaviour, IHotkeyObject, IDropHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
    #region Serialized Variables

    /// <summary>
    /// Points at the most recently awakened instance; it is set in Awake and never cleared here.
    /// </summary>
    public static ShopSellVisual Instance;

    /// <summary>
    /// Optional: UpdateGoldGain does nothing when this is unassigned.
    /// </summary>
    [SerializeField] private TMPro.TextMeshProUGUI GoldGainDisplay;
    /// <summary>
    /// Optional container for the token gain row. When unassigned, UpdateTokenGainOnMaw does
    /// nothing; when set, both token images and both quantity labels must be assigned too.
    /// </summary>
    [SerializeField] private GameObject ParentTokens;
    [SerializeField] private Image TokenGain1;
    [SerializeField] private Image TokenGain2;
    [SerializeField] private TMPro.TextMeshProUGUI TokenGainQuantity1;
    [SerializeField] private TMPro.TextMeshProUGUI TokenGainQuantity2;
    /// <summary>
    /// Optional; when assigned, OnSelect hides its TutorialMaw component.
    /// </summary>
    [SerializeField] private GameObject mawSpeechBalloon;

    [SerializeField][Tooltip("Classic shop (Scene/Classic): the pre-rework Maw. It stays put (no pivot change, no slide), chomps harder, and shows the sale in a floating tooltip while something is dragged over it")]
    private bool classicMaw;

    #endregion Serialized Variables

    #region Private Variables
    /// <summary>
    /// Disabled for the duration of a chomp and re-enabled in the chomp's OnComplete.
    /// </summary>
    private BounceOnHover bounce;

    /// <summary>
    /// Current chomp tween; it is killed before a new one is built and on destroy.
    /// </summary>
    private Sequence omnomnomSequence;

    private RectTransform rect;
    /// <summary>
    /// Local position captured in Awake; MoveDown tweens the Y back to it and skips the tween when
    /// already there.
    /// </summary>
    private Vector2 startPos;

    /// <summary>
    /// Pivot tween shared by GoUpAnim and GoDownAnim; each kills the previous one, so only one
    /// direction runs at a time.
    /// </summary>
    private Sequence moveUpDownSequence;

    private BounceOnTrigger bounceOnTrigger;
    private BrightOnTrigger brightOnTrigger;

    /// <summary>
    /// Handles kept so each coroutine can stop its own previous run. StartCoroutine runs the body
    /// up to its first yield before returning, so when the new run checks the field, it still holds
    /// the older run.
    /// </summary>
    private Coroutine generalMovementRoutine;
    private Coroutine dragRoutine;
    private Coroutine movementRoutine;
    private Coroutine insideShopRoutine;

    private bool insideShopFlag = false; // Used to check if the Maw is currently being overlapped
    private bool insideMaw = false; // Used to check if the mouse pointer is directly over the Maw
    /// <summary>
    /// True while a chomp plays; Omnomnom ignores calls until the chomp's OnComplete clears it.
    /// </summary>
    private bool nomin = false;
    /// <summary>
    /// Set by MoveUpAnim while its raise/lower cycle owns the pivot. AnimControl waits for it to
    /// clear, and GoDownAnim's completion callback clears it.
    /// </summary>
    [SerializeField] private bool animLock = false;
    /// <summary>
    /// True once GoUpAnim has been started in the current cycle and not yet reversed.
    /// </summary>
    [SerializeField] private bool moveUpFlag = false;
    /// <summary>
    /// Mirrors DraggerContainer.Instance.IsDragging() for as long as DragCheck runs.
    /// </summary>
    [SerializeField] private bool dragFlag = false;

    /// <summary>
    /// Copied from classicMaw in Awake; when true, drag starts never launch the movement
    /// coroutines.
    /// </summary>
    private bool disableMawAnim;

    #endregion Private Variables

    /// <summary>
    /// Y pivot of the lowered Maw; OnEnable applies it and GoDownAnim tweens back to it.
    /// </summary>
    private float pivotTarget = .75f;
    /// <summary>
    /// Full travel time in seconds for raising; lowering uses half of it, and both are scaled by
    /// how far the pivot still has to go.
    /// </summary>
    private float moveDuration = 2f;
    /// <summary>
    /// Once lowering has started, MoveUpAnim's loop ends when the remaining clock drops to this
    /// many seconds, even if the tween is still running.
    /// </summary>
    private float cancelTime = .4f;

    #region Grace Periods
    private float insideGracePeriod = .2f; // Grace period for when the dragging object is dropped over a valid Maw
    private float gracePeriod = .65f; // Grace period for when Maw should return to original position
    #endregion Grace Periods

    #region X Position
    private float pivotBase = 0f; // Y pivot at original position
    private float mawEndX; // Screen position of the Maw's visible boundaries
    #endregion X Position

    #region Unity Flow Functions
    /// <summary>
    /// Caches components and the starting pose; Unity runs Awake before OnEnable, which reads rect.
    /// </summary>
    private void Awake()
    {

        Instance = this;
        bounce = GetComponent<BounceOnHover>();
        rect = GetComponent<RectTransform>();
        bounceOnTrigger = GetComponent<BounceOnTrigger>();
        brightOnTrigger = GetComponent<BrightOnTrigger>();

        startPos = rect.localPosition;
        disableMawAnim = classicMaw;
    }

    private void OnEnable()
    {

        if(!classicMaw)
        {

            // Set the pivot to its lowered position, only affects animation
            rect.pivot = new Vector3(0, pivotTarget);
        }

        else
        {

            // Wait a frame to let the element pivot align to the right position
            StartCoroutine(WickedExtensions.Wait1Frame(CenterClassicCursor, 1));
        }

        // Coroutines stop when the object is disabled, so these flags are reset here in case a
        // cycle was cut off while they were set.
        animLock = false;
        moveUpFlag = false;

        // While the tutorial blocks selling, the Maw turns itself off right after enabling.
        if (ShopSellPoint.Instance.TutorialSellBlocked)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Moves the pointer-navigation offset from the pivot to the rect's center. Example: pivot (0,
    /// 0.75) on a 200x100 rect gives a local offset of (0.5*200, -0.25*100) = (100, -25), which
    /// TransformVector converts to world space. The this check covers the object being destroyed
    /// during the one-frame wait.
    /// </summary>
    private void CenterClassicCursor()
    {

        if(this && gameObject.TryGetComponent(out SimpleButtonSelector simpleButtonSelector) && simpleButtonSelector.InputState is PointerStateBase pointerState)
        {

            Vector2 centerPivotOffset = Vector2.Scale(new Vector2(.5f, .5f) - rect.pivot, rect.rect.size);
            pointerState.Offset = rect.TransformVector(centerPivotOffset);
        }
    }

    #endregion Unity Flow Functions

    #region Interaction Flow Functions

    /// <summary>
    /// Lowers the Maw first, then lets ShopSellPoint decide what the dropped object means. The
    /// classic tooltip is closed because it is only shown while hovering with a drag.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {

        if(classicMaw)
            TooltipManager.Instance.End();

        MoveDownAnim();

        ShopSellPoint.Instance.FilterDragInteraction(eventData.pointerDrag);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Read by IsInputOutsideShop and by InsideCheck, which uses it to pick the shorter grace
        // period.
        insideMaw = true;

        // The Classic shop shows the sale in a floating tooltip above the Maw while something is dragged over it
        if(classicMaw && eventData.pointerDrag)
        {

            ShowClassicSaleTooltip(eventData.pointerDrag);
            return;
        }

        // Without a drag this is a plain hover and shows the Maw help tooltip; during a drag on
        // the rework Maw, only the disabled sound plays.
        if(!eventData.pointerDrag)
        {

            TooltipManager.Instance.SetUpUsingKey("mawtooltip");
            AudioMenuOpener.Play(Data.SoundType.WOODEN_PRESS);
        }

        else
        {

            AudioMenuOpener.Play(Data.SoundType.WOODEN_DISABLED);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        insideMaw = false;

        // Mirrors OnPointerEnter: the rework Maw opens no tooltip during a drag, so it leaves the
        // tooltip alone in that case.
        if(classicMaw || !eventData.pointerDrag)
            TooltipManager.Instance.End();
    }

    // The sale's value and whether anything is valid for the Maw sale are resolved in the ShopSellPoint. We only render the result
    private void ShowClassicSaleTooltip(GameObject pointerDrag)
    {

        var sellPoint = ShopSellPoint.Instance;
        var goldText = LeanLocalization.GetTranslationText("gold");

        // The || short-circuits, so when a PartyHero is found, shopHero is never assigned. The
        // next line looks ShopHero up again and falls back to partyHero.
        if (pointerDrag.TryGetComponent(out PartyHero partyHero) || pointerDrag.TryGetComponent(out ShopHero shopHero))
        {

            var hero = pointerDrag.TryGetComponent(out ShopHero heroOnView) ? heroOnView.HeroDataL : partyHero.HeroDataL;

            if (!hero)
                return;

            // What the hero costs beyond the gold its sale returns
            var divertCostCount = ShopSellPoint.HeroGoldCost(hero) - ShopSellPoint.HeroGoldOnSell(hero);

            // Example: HeroGoldCost 5 and HeroGoldOnSell 2 give "3 gold" in yellow.
            var divertCost = new ColoredText(divertCostCount.ToString() + " " + goldText, Color.yellow);

            // For a ShopHero the header is this cost line and no gold line is listed; a party hero
            // gets the get-rid prompt plus the gold it returns.
            var costText = pointerDrag.TryGetComponent<ShopHero>(out _)
                ? LeanLocalization.GetTranslationText("Costs") + " " + divertCost
                : LeanLocalization.GetTranslationText("Get rid of the hero!");
            
            var sellGold = pointerDrag.TryGetComponent<ShopHero>(out _)
                ? ""
                : $"{ShopSellPoint.HeroGoldOnSell(hero)}x {new ColoredText(goldText, Color.yellow)}\n";

            var tokenText = LeanLocalization.GetTranslationText("token");
            // Each synergy adds one token line with the hero's level as its count; for example, a
            // level 2 hero with two synergies lists 2x of each token.
            foreach (var synergy in hero.HeroSynergies)
            {

                sellGold += $"{hero.Level}x {new ColoredText(synergy.GetTranslatedName(), synergy.Color)} {tokenText}\n";
            }

            AudioMenuOpener.Play(Data.SoundType.WOODEN_PRESS);
            TooltipManager.Instance.SetUp(costText, LeanLocalization.GetTranslationText("You will get:"), sellGold);
        }

        else if (pointerDrag.TryGetComponent(out PartyItem partyItem) && partyItem.ItemDataL)
        {

            var sellGold = $"{sellPoint.ItemGoldOnSell(partyItem.ItemDataL)}x {new ColoredText(goldText, Color.yellow)}\n";

            AudioMenuOpener.Play(Data.SoundType.WOODEN_PRESS);
            TooltipManager.Instance.SetUp(LeanLocalization.GetTranslationText("Get rid of the item!"), LeanLocalization.GetTranslationText("You will get:"), sellGold);
        }

        else if (pointerDrag.TryGetComponent(out ShopItem shopItem) && shopItem.ItemDataL)
        {

            // A shop item shows its cost minus its sell value, a body saying nothing is gained,
            // and the DragItemToMaw text as detail.
            var divertCost = new ColoredText((shopItem.ItemDataL.Cost - sellPoint.ItemGoldOnSell(shopItem.ItemDataL)).ToString() + " " + goldText, Color.yellow);
            var costText = LeanLocalization.GetTranslationText("Costs") + " " + divertCost;

            var noGold = new ColoredText(LeanLocalization.GetTranslationText("You will get NOTHING!"), Color.red);

            AudioMenuOpener.Play(Data.SoundType.WOODEN_DISABLED);
            TooltipManager.Instance.SetUp(costText, noGold, LeanLocalization.GetTranslationText("DragItemToMaw"));
        }

        // Anything that is not sellable shows that it can't be sold
        else
        {

            // Fallback for any dragged object with none of the hero or item components, or whose
            // data is missing.
            TooltipManager.Instance.SetUp("", "", new ColoredText("X", Color.red) + " " + LeanLocalization.GetTranslationText("Can't sell that") + " " + new ColoredText("X", Color.red));
            AudioMenuOpener.Play(Data.SoundType.WOODEN_DISABLED);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {

        // Hides the tutorial speech balloon over the Maw once it has been seen
        if (mawSpeechBalloon)
        {

            mawSpeechBalloon.GetComponent<TutorialMaw>().Hide();
        }
    }

    private void OnDestroy()
    {

        moveUpDownSequence?.Kill();
        omnomnomSequence?.Kill();
    }

    #endregion Interaction Flow Functions

    #region Animation Control

    /// <summary>
    /// Calls made while a chomp is playing are ignored rather than restarting it.
    /// </summary>
    public void Omnomnom()
    {

        if (nomin)
        {
            return;
        }

        AudioMenuOpener.Play(Data.SoundType.GRAB);

        nomin = true;
        bounce.enabled = false;

        omnomnomSequence?.Kill();
        omnomnomSequence = DOTween.Sequence();

        // The Classic Maw chomps harder: tighter and faster squash and stretch, on top of the shared Maw behavior
        if(classicMaw)
        {

            // Plays the 1.2/0.8 squash pair three times in restart mode.
            omnomnomSequence
                .Append(transform.DOScale(1.2f, 0.1f))
                .Append(transform.DOScale(0.8f, 0.1f))
                .SetLoops(3)
                .OnComplete(() => {
                    bounce.enabled = true;
                    nomin = false;
                });

            omnomnomSequence.Play();
            return;
        }

        // Gentler 1.05/0.95 squash, followed by a 0.2 s step back to scale 1.
        omnomnomSequence
            .Append(transform.DOScale(1.05f, 0.1f))
            .Append(transform.DOScale(0.95f, 0.1f))
            .SetLoops(3, LoopType.Yoyo)
            .Append(transform.DOScale(1f, 0.2f))
            .OnComplete(() => {
                bounce.enabled = true;
                nomin = false;
            });

        omnomnomSequence.Play();
    }

    #endregion Animation Control

    #region Drag Container Movements

    /// <summary>
    /// Writes the sale amount with a sign: positive adds "+", otherwise "-" unless value is 0, and
    /// values at or below 0 show the maw_no_cost text instead of a number. Examples: (5, true)
    /// gives "+5 Gold", (5, false) gives "-5 Gold", (0, false) gives the no-cost text unsigned, and
    /// (0, true) puts "+" before it.
    /// </summary>
    public void UpdateGoldGain(int value, bool positive = true)
    {

        if (GoldGainDisplay == null)
            return;

        if (value <= 0)
        {
            GoldGainDisplay.text = LeanLocalization.GetTranslationText("maw_no_cost").ToTitleCase();
        }

        else
        {
            GoldGainDisplay.text = value.ToString() + " " + LeanLocalization.GetTranslationText("gold").ToTitleCase();
        }

        if (positive) // Maw gains
            GoldGainDisplay.text = "+" + GoldGainDisplay.text;

        else if (value != 0) // Maw normal
            GoldGainDisplay.text = "-" + GoldGainDisplay.text;
    }

    /// <summary>
    /// Shows the token row for a hero, or hides it for null, which is what item drags pass. The
    /// first synergy fills slot 1 and every later one writes slot 2, so with three synergies slot 2
    /// shows the last. Each quantity is the hero's level.
    /// </summary>
    public void UpdateTokenGainOnMaw(HeroDataRework heroData)
    {

        if (ParentTokens == null)
            return;

        if (heroData == null)
        {

            ParentTokens.gameObject.SetActive(false);
            return;
        }

        ParentTokens.gameObject.SetActive(true);
        // Slot 2 starts hidden and is revealed only when a second synergy exists.
        TokenGain2.gameObject.SetActive(false);
        TokenGainQuantity2.gameObject.SetActive(false);

        var tokenCount = 0;
        foreach (var synergy in heroData.HeroSynergies)
        {

            var syn = new List<(SynergyData, int)>()
            {
                (synergy, heroData.Level),
            };

            if (tokenCount == 0)
            {

                TokenGain1.sprite = syn[0].Item1.Sprite;
                TokenGainQuantity1.text = syn[0].Item2.ToString();
                TokenGain1.color = syn[0].Item1.Color;
                tokenCount++;
            }

            else
            {

                TokenGain2.sprite = syn[0].Item1.Sprite;
                TokenGain2.color = syn[0].Item1.Color;
                TokenGainQuantity2.text = syn[0].Item2.ToString();
                TokenGain2.gameObject.SetActive(true);
                TokenGainQuantity2.gameObject.SetActive(true);
            }
        }
    }

    public void StartDragHero(GameObject draggingObject, HeroDataRework heroData, int price, bool positive = true)
    {

        DragBehaviour(draggingObject, price, heroData, positive);
    }

    /// <summary>
    /// Passes no hero, so the token row is hidden for items.
    /// </summary>
    public void StartDragItem(GameObject draggingObject, ItemData itemData, int price, bool positive = true)
    {

        DragBehaviour(draggingObject, price, null, positive);
    }

    /// <summary>
    /// Records the dragged object on ShopSellPoint, fills the gain labels and plays the hero cues
    /// on the rework Maw. It then starts AnimControl unless movement is disabled or the object is
    /// inactive, since StartCoroutine cannot run on an inactive object.
    /// </summary>
    private void DragBehaviour(GameObject draggingObject, int sellValue, HeroDataRework heroData = null, bool positive = true)
    {

        ShopSellPoint.Instance.DragSellContainer = draggingObject;

        UpdateGoldGain(sellValue, positive);

        UpdateTokenGainOnMaw(heroData);

        // The Classic Maw never uses the bounce and bright cues, those belong to the rework Maw
        if(heroData != null && !classicMaw)
        {

            bounceOnTrigger?.AnimateBounce(true);
            brightOnTrigger?.AnimateBright();
        }

        if(disableMawAnim || !gameObject.activeInHierarchy)
        {
            return;
        }

        generalMovementRoutine = StartCoroutine(AnimControl());
    }

    /// <summary>
    /// Returns true once the pointer is over the Maw, or once the held left mouse button or the
    /// first touch is right of mawEndX. With no button held and no touch it returns false, so
    /// InsideCheck keeps waiting.
    /// </summary>
    private bool IsInputOutsideShop()
    {

        if (insideMaw)
        {

            return true;
        }

        if (Input.mousePresent && Input.GetMouseButton(0))
        {

            return Input.mousePosition.x > mawEndX;
        }

        if (Input.touchCount > 0)
        {

            return Input.GetTouch(0).position.x > mawEndX;
        }

        return false;
    }

    /// <summary>
    /// Drag start without price data: the gain labels are left as they were, and only the hero cues
    /// and movement run.
    /// </summary>
    public void StartDragSellableObject(object draggingObject)
    {

        if(draggingObject is PartyHero || draggingObject is ShopHero)
        {

            if (!classicMaw)
            {
                bounceOnTrigger?.AnimateBounce(true);
                brightOnTrigger?.AnimateBright();
            }
        }

        if (disableMawAnim)
        {
            return;
        }

        generalMovementRoutine = StartCoroutine(AnimControl());
    }

    /// <summary>
    /// Starts drag tracking at once, waits for any running raise/lower cycle to release animLock,
    /// then measures the Maw edge and starts the hover check and the movement cycle. The stop at
    /// the top ends the previous AnimControl, because generalMovementRoutine is reassigned only
    /// after this first step returns.
    /// </summary>
    private IEnumerator AnimControl()
    {

        if (generalMovementRoutine != null)
        {

            StopCoroutine(generalMovementRoutine);
        }

        dragRoutine = StartCoroutine(DragCheck());

        while (animLock)
        {

            yield return null;
        }

        UpdateMawX();

        insideShopRoutine = StartCoroutine(InsideCheck());

        movementRoutine = StartCoroutine(MoveUpAnim());
    }
    /// <summary>
    /// Keeps insideShopFlag true until the input reaches the Maw side, then for a grace period: 0.2
    /// s if the pointer is over the Maw, otherwise 0.65 s, re-read every frame. MoveUpAnim waits on
    /// this flag.
    /// </summary>
    private IEnumerator InsideCheck()
    {

        if (insideShopRoutine != null)
        {

            StopCoroutine(insideShopRoutine);
        }

        insideShopFlag = true;

        while (!IsInputOutsideShop())
        {

            yield return null;
        }

        float timer = 0f;
        while (timer < (insideMaw ? insideGracePeriod : gracePeriod))
        {

            timer += Time.deltaTime;
            yield return null;
        }

        insideShopFlag = false;
    }

    /// <summary>
    /// Corner index 3 is bottom-right in GetWorldCorners order; only its screen x is used, as the
    /// Maw's right edge.
    /// </summary>
    private void UpdateMawX()
    {

        var corners = new Vector3[4];
        rect.GetWorldCorners(corners);

        Vector3 rightUpperCorner = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[3]);

        mawEndX = rightUpperCorner.x;
    }
    /// <summary>
    /// Lets other code re-measure the edge after the layout changes; otherwise it is measured only
    /// when AnimControl starts.
    /// </summary>
    public void RefreshUIBoundary()
    {
        UpdateMawX();
    }

    /// <summary>
    /// Keeps dragFlag true until DraggerContainer reports the drag has ended.
    /// </summary>
    private IEnumerator DragCheck()
    {

        if (dragRoutine != null)
        {

            StopCoroutine(dragRoutine);
        }

        dragFlag = true;

        while (DraggerContainer.Instance.IsDragging())
        {

            yield return null;
        }

        dragFlag = false;
    }

    /// <summary>
    /// Waits for InsideCheck and quits without moving if the drag ends first. It then owns the
    /// pivot through animLock: it raises the Maw while dragging, lowers it when the drag stops, and
    /// raises it again if a new drag starts meanwhile.
    /// </summary>
    private IEnumerator MoveUpAnim()
    {

        if (movementRoutine != null)
        {

            StopCoroutine(movementRoutine);
        }

        while (insideShopFlag)
        {

            if (!dragFlag)
            {

                yield break;
            }

            yield return null;
        }

        animLock = true;
        var cancelClock = 99f; // Set big value that is going to be different in precedence to come in first phase

        // The loop ends when GoDownAnim's callback clears animLock, or while lowered once
        // cancelClock has dropped to cancelTime. Example: lowering from fully up takes 1 s, so
        // cancelClock starts at 1 and the loop exits after about 0.6 s.
        while (animLock && (moveUpFlag || cancelClock > cancelTime))
        {

            if (!moveUpFlag && dragFlag)
            {
                moveUpFlag = true;

                GoUpAnim();
            }

            else if (moveUpFlag && !dragFlag)
            {
                moveUpFlag = false;

                cancelClock = GoDownAnim();
            }

            cancelClock -= Time.deltaTime;
            yield return null;
        }

        // If the loop ended while raised, the Maw is lowered before the flags are released;
        // animLock is cleared here even though that tween may still be running.
        if (moveUpFlag)
        {

            GoDownAnim();
        }

        animLock = false;
        moveUpFlag = false;
    }

    /// <summary>
    /// With pivotBase at 0 the expression reduces to pivot.y, so it is 0.75 when fully lowered and
    /// 0 when fully raised.
    /// </summary>
    private float CurrentAnimProgress()
    {

        return rect.pivot.y - pivotBase / pivotTarget - pivotBase;
    }

    private void GoUpAnim()
    {

        moveUpDownSequence?.Kill();
        moveUpDownSequence = DOTween.Sequence();

        // Example: from fully lowered (0.75) this is max(0.1, 2*0.75) = 1.5 s; near the top it
        // floors at 0.1 s.
        var duration = Mathf.Max(.1f, moveDuration * CurrentAnimProgress());

        moveUpDownSequence
            .Append(rect.DOPivotY(pivotBase, duration).SetEase(Ease.OutCubic));
    }

    // Returns the animation time
    private float GoDownAnim()
    {

        moveUpDownSequence?.Kill();
        moveUpDownSequence = DOTween.Sequence();

        // Example: from fully raised (0) this is max(0.1, 1*(1-0)) = 1 s; from 0.5 it is 0.5 s.
        var duration = Mathf.Max(.1f, (moveDuration / 2f) * (1f - CurrentAnimProgress()));

        moveUpDownSequence
            .Append(rect.DOPivotY(pivotTarget, duration).SetEase(Ease.OutCubic))
            .AppendCallback(() => animLock = false);

        return duration;
    }

    /// <summary>
    /// Rework Maw only: tweens the local Y back to startPos, skipped when already there or when the
    /// object is inactive.
    /// </summary>
    public void MoveDown()
    {

        if (!rect || classicMaw)
            return;

        if (Mathf.Approximately(transform.localPosition.y, startPos.y))
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(MoveDownRoutine());
        }
    }

    private IEnumerator MoveDownRoutine()
    {

        // Kills tweens keyed by rect: the pivot tween targets rect and the move below uses rect as
        // its id, so a repeat call also replaces an earlier move.
        DOTween.Kill(rect); // Kill pivot transition

        yield return new WaitForEndOfFrame();

        transform
            .DOLocalMoveY(startPos.y, moveDuration)
            .SetId(rect)
            .SetEase(Ease.OutCubic)
            .SetAutoKill(true);
    }

    /// <summary>
    /// Checks activeSelf here; MoveDown additionally checks activeInHierarchy before starting its
    /// coroutine.
    /// </summary>
    public void MoveDownAnim()
    {

        if (gameObject.activeSelf)
            MoveDown();
    }

    #endregion Drag Container Movements

    #region Hotkey Control

    /// <summary>
    /// Accepts any selected object carrying a party or shop hero or item component and refuses
    /// everything else.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject)
    {

        if (selectedObject.GetComponent<PartyItem>())
        {

            return true;
        }

        if (selectedObject.GetComponent<ShopItem>())
        {

            return true;
        }

        if (selectedObject.GetComponent<PartyHero>())
        {

            return true;
        }

        if (selectedObject.GetComponent<ShopHero>())
        {

            return true;
        }

        return false;
    }

    public UnityEngine.InputSystem.InputAction GetHotkeyAction()
    {

        return InputManager.PlayerControls.ShopActions.Sell;
    }
    #endregion Hotkey Control
}
