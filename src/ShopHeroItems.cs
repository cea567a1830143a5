/*
 * Item strip for one party hero: fills the slot cells from the hero's items, locks the slots its
 * level does not open yet, and cross-fades between the full cells and a miniature view. SetUp
 * registers the hero so its item and level changes call SetUp again. Fader runs a coroutine that
 * keeps the cells fully shown while the pointer is over the strip or a cell is dragged or
 * selected.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopHeroItems : ShopBaseCellOwner,
    IPointerEnterHandler, IPointerExitHandler {

    #region Private Vars
    [SerializeField] private List<PartyItem> itemCellsRework = new List<PartyItem>();
    [SerializeField] private CanvasGroup cellsParent;
    [SerializeField] private CanvasGroup miniatureParent;

    /// <summary>
    /// Seconds for a full fade in; FaderRoutine fades out three times slower.
    /// </summary>
    private float fadeDelay = 0.05f;
    private HeroDataRework myCurrentHero;
    private PartyHero myCurrentPartyHero;

    private float currentCellsFade;
    private Coroutine faderRef;

    bool isPointer;

    #endregion

    int quantityItens;

    #region Public Vars
    public bool ignoreFader;
    #endregion

    #region MonoBehaviour
    void Start() {
        Fader(false);
    }

    private void OnDestroy() {
        if (myCurrentPartyHero && myCurrentPartyHero.HeroDataL) {
            myCurrentPartyHero.HeroDataL.OnItemChange -= RefreshHero;
            myCurrentPartyHero.HeroDataL.OnLevelChange -= RefreshHero;
        }
    }
    #endregion

    #region Getters
    public Transform GetBagParent() {
        return cellsParent.transform;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Hides the cells at once, restores the miniature view at full alpha and deactivates each
    /// miniature child; the !this check returns when the Unity object is already destroyed.
    /// </summary>
    public void Clear() {
        if (!this)
            return;

        if (faderRef != null)
            StopCoroutine(faderRef);
        if (cellsParent) {
            cellsParent.alpha = 0;
            cellsParent.gameObject.SetActive(false);
        }

        if (!miniatureParent)
            return;

        miniatureParent.alpha = 1;
        foreach (Transform child in miniatureParent.transform)
            child.gameObject.SetActive(false);
    }

    public void SetUp(PartyHero partyHero, bool canChange = true) {
        if (!this) return;

        if (partyHero == null) {
            Clear();
            return;
        }

        var newHero = partyHero.HeroDataL;
        if (newHero == null) return;

        // With canChange false the slots are refilled but the event subscription stays with the
        // hero registered earlier.
        if (myCurrentPartyHero != partyHero && canChange)
            RegisterNewHero(partyHero);

        // Side tooltip alerts are reset only when the count of non-null items differs from the
        // count stored by the previous call.
        if (newHero.GetItems().Where(x => x != null).Count() != quantityItens)
            SideToolTipManager.Instance?.ResetAlerts();

        quantityItens = newHero.GetItems().Where(x => x != null).Count();

        if (newHero.GetItems() == null) return;

        for (int i = 0; i < newHero.GetItems().Count; i++) {
            itemCellsRework[i].heroController = partyHero;
            itemCellsRework[i].SetList(newHero, i);

            // Slot 0 shows its item at any level; other slots show theirs only above level 1 and
            // are locked otherwise, so a level 1 hero with three slots gets one open slot and two
            // locked.
            if (newHero.Level > 1 || i == 0) {
                itemCellsRework[i].SetItem(newHero.GetItemInIndex(i), true);
                continue;
            }

            itemCellsRework[i].SetLocked();
        }
    }

    /// <summary>
    /// Moves the OnItemChange and OnLevelChange subscriptions from the previous hero to the new
    /// one, so only one hero at a time triggers RefreshHero.
    /// </summary>
    private void RegisterNewHero(PartyHero newPartyHero) {
        if (myCurrentPartyHero && myCurrentPartyHero.HeroDataL) {
            myCurrentPartyHero.HeroDataL.OnItemChange -= RefreshHero;
            myCurrentPartyHero.HeroDataL.OnLevelChange -= RefreshHero;
        }

        myCurrentPartyHero = newPartyHero;
        myCurrentPartyHero.HeroDataL.OnItemChange += RefreshHero;
        myCurrentPartyHero.HeroDataL.OnLevelChange += RefreshHero;
    }

    private void RefreshHero(ItemData item1, ItemData item2) {
        RefreshHero();
    }
    private void RefreshHero(int level) {
        RefreshHero();
    }
    private void RefreshHero() {
        SetUp(myCurrentPartyHero);
    }

    /// <summary>
    /// Returns the first slot that is both empty and unlocked, or null when there is none.
    /// </summary>
    public PartyItem GetEmptyItemCell() {
        foreach (var cell in itemCellsRework) {
            if (cell.ItemDataL == null && !cell.Locked)
                return cell;
        }

        return null;
    }
    #endregion

    #region Private Methods
    #region Fader


    public void Fader(bool entering) {
        if (ignoreFader) return;

        if (faderRef != null)
            StopCoroutine(faderRef);

        faderRef = StartCoroutine(FaderRoutine(entering));
    }

    public void ShowItens(bool show) {
        cellsParent.alpha = show ? 1 : 0;
        cellsParent.gameObject.SetActive(show);
    }

    /// <summary>
    /// Input callback that closes an open strip: hides the cells at once, starts a fade out and
    /// hands selection back to the hero object.
    /// </summary>
    public void CloseItemShortcut(InputAction.CallbackContext  context) {
        if (!cellsParent.gameObject.activeSelf) return;
        ShowItens(false);
        Fader(false);
        if (myCurrentPartyHero)
            EventSystem.current.SetSelectedGameObject(myCurrentPartyHero.gameObject);
    }

    private IEnumerator FaderRoutine(bool showCells) {
        while (true) {
            // With fadeDelay 0.05 the step is deltaTime × 20, so a fade in takes about 0.05 s and
            // a fade out, which moves by a third of the step, about 0.15 s.
            float delta = Time.deltaTime * (1 / fadeDelay);

            currentCellsFade = Mathf.Clamp(currentCellsFade + (showCells ? delta : -(delta / 3)), 0, 1);

            bool keepAlive = false;

            // A dragged or selected cell, or the pointer over the strip, pins the fade at 1 and
            // keeps the routine running every frame.
            foreach (var cell in itemCellsRework) {
                if (cell.IsDragging || cell.IsSelected) {
                    currentCellsFade = 1;
                    keepAlive = true;
                    break;
                }
            }

            if (isPointer) {
                currentCellsFade = 1;
                keepAlive = true;
            }

            cellsParent.alpha = currentCellsFade;
            cellsParent.gameObject.SetActive(currentCellsFade > 0);

            miniatureParent.alpha = 1 - currentCellsFade;

            // Ends only when nothing pins it and the fade has reached 0 or 1.
            if (keepAlive == false && (currentCellsFade == 1 || currentCellsFade == 0))
                yield break;

            yield return null;
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        isPointer = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        isPointer = false;
    }
    #endregion
    #endregion

    public List<PartyItem> GetItems() {
        return itemCellsRework;
    }

    public PartyItem GetFirstItem() {
        return itemCellsRework[0];
    }
}
