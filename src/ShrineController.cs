/*
 * Derives deity slots from the Mythic synergy count, one slot per two units, stores them in
 * MythicData, and in classic scenes shows the altar only while slots exist. It also accepts a shop
 * token that is dropped or hotkeyed onto the shrine: it removes one of that token from the shop
 * and sets MythicData.CanSwap, which the shrine visuals and overlay react to. Each synergy change
 * recounts at once and schedules one UpdateSynergies call for the next frame. The recounting flag
 * keeps that call from scheduling another.
 */
using DG.Tweening;
using Synergies;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShrineController : MonoBehaviour, IHotkeyObject {
    public static ShrineController Instance;

    /// <summary>
    /// Static, so it returns false when no controller exists in the scene.
    /// </summary>
    public static bool IsShrineActive => Instance && Instance.shrinePivot.activeInHierarchy;

    [SerializeField] private GameObject shrinePivot;

    private bool classic;
    private Coroutine recount;
    private bool recounting;

    public Selectable Selectable { get; set; }

    private void Awake() {
        Instance = this;
        Selectable = GetComponent<Selectable>();
        classic = ClassicTooltips.IsClassicScene(gameObject.scene);
    }

    private void OnEnable() {
        SynergyManager.OnSynergyChanged += UpdateSynergy;
    }

    private void OnDisable() {
        SynergyManager.OnSynergyChanged -= UpdateSynergy;
    }

    private IEnumerator Start() {
        if (classic) {
            ShowClassicAltar(false);
        }

        yield return null;
        UpdateSynergy(MythicAmount());
    }

    private void ShowClassicAltar(bool show) {
        shrinePivot.SetActive(show);

        if (Selectable) {
            Selectable.enabled = show;
        }
    }

    private static int MythicAmount() =>
        SynergyManager.Instance.GetSynergyAmount(SynergyManager.Instance.GetSynergyByName("Mythic"));

    /// <summary>
    /// The shrine works only outside duels and layer 0, and only when the difficulty modifier is on
    /// or at least two Mythic units exist.
    /// </summary>
    public static bool Available() =>
        Instance != null
     && !DuelProgressManager.IsGameModeDuel
     && !MapGlobalInfo.IsLayer0()
     && (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.DeityAltar)
      || SynergyManager.Instance.GetSynergyAmount(SynergyManager.Instance.GetSynergyByName("Mythic")) >= 2);

    private void UpdateSynergy(SynergyData synergy, int amount) {
        UpdateSynergy(MythicAmount());
        // Both the flag and the stored coroutine limit this to one pending recount. Changes raised
        // by the recount itself, while recounting is true, do not queue another.
        if (!recounting && recount == null && isActiveAndEnabled) {
            recount = StartCoroutine(RecountNextFrame());
        }
    }

    private IEnumerator RecountNextFrame() {
        yield return null;
        recount = null;
        recounting = true;
        SynergyManager.Instance.UpdateSynergies();
        recounting = false;
    }
    
    private void UpdateSynergy(int amount) {
        // Integer division by two. For example, 5 Mythic units give 2 deities and 1 unit gives 0.
        int deities = (int)(amount / 2f);
        MythicData.UpdateTotalDeities(deities);

        if (classic) {
            ShowClassicAltar(MythicData.TotalDeities > 0);
        }
    }

    public bool FilterDragInteraction(GameObject pointerDrag) {
        if (pointerDrag == null) {
            return false;
        }

        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);

        var token = pointerDrag.GetComponent<ShopTokenDisplay>();
        // Refuses anything that is not a token, and refuses while a swap is already pending, so a
        // swap costs only one token.
        if (!token || MythicData.CanSwap) {
            return false;
        }

        // The token's removal and the unlock of the swap happen together: one token from the shop
        // makes CanSwap true.
        ShopData.Instance.RemoveTokens((token.Data, 1));
        token.OnPointerUp(null);
        MythicData.CanSwap = true;

        return true;
    }

    public bool HotkeyCanReceive(GameObject selectedObject) {
        if (MythicData.CanSwap) {
            return false;
        }

        return selectedObject.TryGetComponent<ShopTokenDisplay>(out _);
    }

    public InputAction GetHotkeyAction() {
        return InputManager.PlayerControls.ShopActions.Cancel;
    }

    /// <summary>
    /// Returning true means the action was handled by the shrine. consumed is set only when a token
    /// was actually spent. If the shrines tab is not open, the call switches to it instead of
    /// taking the token.
    /// </summary>
    public static bool QuickAction(ShopTokenDisplay tokenDisplay, out bool consumed) {
        consumed = false;

        if (!Available()) {
            return false;
        }

        if (!tokenDisplay) {
            return false;
        }

        if (ShopMenuTabSwapper.IsOpenOrNoTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines)) {
            if (MythicData.CanSwap) {
                WarningManager.SetMessage("WarningShrineCanSwap");
                return true;
            }

            if (Instance.FilterDragInteraction(tokenDisplay.gameObject)) {
                consumed = true;
            }
            return true;
        }

        ShopMenuTabSwapper.SwapIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Shrines);
        return true;
    }

    private void DEBUGPrint() {
        MythicData.DEBUGPrint();
    }

    private void DEBUGRearm() {
        MythicData.CanSwap = true;
    }

    private void DEBUGIncreaseTotalDeities() {
        ++MythicData.TotalDeities;
    }

    private void DEBUGDecreaseTotalDeities() {
        --MythicData.TotalDeities;
    }
}
