/*
 * Scene-side shrine object. It shows the fire while MythicData.CanSwap is true and the particle
 * box otherwise. It opens the shrine overlay on click, and also on its own in classic scenes when
 * a swap unlocks while deity slots exist. It forwards token drops to ShrineController and shows
 * classic tooltips that depend on what is being dragged. Start applies the current CanSwap value
 * so the visuals are right before any change event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Lean.Localization;

public class ShrineVisual : MonoBehaviour, IDropHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler,
    ISelectHandler, IDeselectHandler, ITooltipHaver {
    public static ShrineVisual Instance;

    [SerializeField] private GameObject fireGameObject;

    [SerializeField] private ParticleBoxControl particleBoxControl;

    MythicInputState inputState;
    private bool inputStateAdded;

    private bool classic;

    private void Awake() {
        Instance = this;
        inputState = new MythicInputState(gameObject);

        classic = ClassicTooltips.IsClassicScene(gameObject.scene);
    }

    private void OnEnable() {
        MythicData.OnChangeCanSwap += OnCanSwap;
        TooltipCell.OnShrineChanged += UpdateDeityUI;
    }

    private void OnDisable() {
        MythicData.OnChangeCanSwap -= OnCanSwap;
        TooltipCell.OnShrineChanged -= UpdateDeityUI;
    }

    private void Start() {
        OnCanSwap(MythicData.CanSwap);
    }

    public void UpdateDeityUI(string title, string desc) {
        ShrineOverlay.Instance.SetNameAndDescription(title, desc);
        SideToolTipManager.Instance.UpdateTitle(SideToolTipManager.ReplaceColors(title));
    }

    private void OnCanSwap(bool state) {
        fireGameObject.SetActive(state);
        particleBoxControl.IsActive = !state;

        // The overlay opens on its own only in classic scenes, and only when the swap has just
        // become available and there is at least one slot to fill.
        if (classic && state && MythicData.TotalDeities > 0) {
            OpenPanel();
        }
    }

    public void OnDrop(PointerEventData eventData) {
        // The drop result is ignored. Any effects show up through the CanSwap change event.
        ShrineController.Instance.FilterDragInteraction(eventData.pointerDrag);
    }

    public void OnPointerClick(PointerEventData eventData) {
        OpenPanel();
    }

    public void OpenPanel() {
        ShrineOverlay.Instance?.Open();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!ClassicTooltips.Enabled) {
            return;
        }

        // The tooltip is chosen in order: nothing dragged gives the base text, a non-token drag
        // gives "can't use", a token while a swap is pending gives "blocked" (matching
        // FilterDragInteraction's refusal), and any other token gives the drop hint.
        if (!eventData.pointerDrag) {
            ShowTooltip("MythicShrineBaseTooltip");
            return;
        }

        if (!eventData.pointerDrag.GetComponent<ShopTokenDisplay>()) {
            ShowTooltip("MythicShrineDragCantUse");
            return;
        }

        if (MythicData.CanSwap) {
            ShowTooltip("MythicShrineDragTokenBlocked");
            return;
        }

        ShowTooltip("MythicShrineDragToken");
    }
    
    public void OnPointerExit(PointerEventData eventData) {
        if (ClassicTooltips.Enabled) {
            TooltipManager.Instance?.End();
        }
    }

    private void ShowTooltip(string tooltipKey) {
        TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("MythicShrine"),
                                       LeanLocalization.GetTranslationText(tooltipKey), "", "", 0);
    }

    public void ShowTooltip() {
        if (!ClassicTooltips.Enabled) {
            return;
        }

        // For non-pointer tooltips, the tooltip is anchored at the shrine's position.
        TooltipManager.SetControllerPosition(transform.position);
        ShowTooltip("MythicShrineBaseTooltip");
    }
    
    public void HideTooltip() {
        if (ClassicTooltips.Enabled) {
            TooltipManager.Instance?.End();
        }
    }

    /// <summary>
    /// The input state is pushed only for non-mouse navigation, and deselect removes it only if it
    /// was pushed.
    /// </summary>
    public void OnSelect(BaseEventData eventData) {
        AudioMenuOpener.Play(Data.SoundType.MOUSE_HOVER);

        if (!InputManager.IsLastDeviceMouse && !inputStateAdded) {
            InputManager.AddState(inputState);
            inputStateAdded = true;
        }
    }

    public void OnDeselect(BaseEventData eventData) {
        if (inputStateAdded) {
            InputManager.RemoveState(inputState);
            inputStateAdded = false;
        }
    }
}
