/*
 * Shows one synergy token stack (sprite, color and count) and lets the player pick it up. A
 * pointer press loads the token into DraggerContainer, makes it ParticleBoxManager's target and
 * fades it, and the release undoes all of that. Hover shows a token tooltip, while keyboard or
 * controller selection keeps InputState registered with InputManager until the token is
 * deselected. Holding the shopkeeper action while pressing runs ShopkeeperController.QuickAction
 * instead of picking.
 */
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopTokenDisplay : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler, ITooltipHaver
{
    #region Serialized Variables
    [SerializeField] private TMP_Text quantityText;
    [SerializeField] private Image image;
    [SerializeField] private ParticleBoxTrigger particleTrigger;
    [SerializeField] private Transform pivot;

    #endregion Serialized Variables

    #region Public Variables
    /// <summary>
    /// Synergy shown. Because this field hides the Data type inside the class, OnPointerEnter has
    /// to write global::Data to reach it.
    /// </summary>
    public SynergyData Data;

    // For drag container
    public bool singleToken;
    public Selectable Selectable;
    /// <summary>
    /// Added to InputManager on a non-mouse select and removed on deselect.
    /// </summary>
    public TokenInputState InputState;
    /// <summary>
    /// Registered only for mouse presses, from OnPointerDown until OnPointerUp.
    /// </summary>
    private TokenOptionInputState inputStateMouse;
    #endregion Public Variables

    private int count;

    /// <summary>
    /// Token currently held; set by FullPick and cleared by Unpick.
    /// </summary>
    public static ShopTokenDisplay currentPicked;

    #region Unity Flow Functions
    private void Awake()
    {

        Selectable = GetComponent<Selectable>();
        InputState = new TokenInputState(gameObject);
        inputStateMouse = new TokenOptionInputState(gameObject);
    }

    #endregion Unity Flow Functions

    #region Class Functions

    /// <summary>
    /// The image is optional, and the particle color is set only when it exists; particleTrigger
    /// must be assigned in that case.
    /// </summary>
    public void SetUp(SynergyData data, int value)
    {

        this.Data = data;

        if (image)
        {

            image.sprite = data.Sprite;
            image.color = data.Color;
            particleTrigger.TriggerSetColor(image.color);
        }

        count = value;

        Refresh();
    }

    public int GetCount()
    {

        return count;
    }

    private void Refresh()
    {

        quantityText.text = count.ToString();
    }

    #endregion Class Functions

    #region Interaction Flow Functions

    public void OnPointerEnter(PointerEventData eventData)
    {

        // Dragging something do nothing
        if (eventData.dragging)
            return;

        TooltipManager.Instance.SetUpTokenRework(Data, count);
        AudioMenuOpener.Play(global::Data.SoundType.WOODEN_PRESS);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }
    public void OnSelect(BaseEventData eventData)
    {

        if (!InputManager.IsLastDeviceMouse)
        {

            InputManager.AddState(InputState);
            return;
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        // Removed whatever the device now, as the device may have changed since the select.
        InputManager.RemoveState(InputState);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        
    }

    public void OnDrop(PointerEventData eventData)
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {

        if (InputManager.PlayerControls.ShopActions.SetShopKeeper_King.IsPressed())
        {
            bool _;
            ShopkeeperController.QuickAction(this, out _);
            return;
        }

        // A right-button press, or the RightClick action, picks with singleToken set.
        bool pickHalf = eventData.button == PointerEventData.InputButton.Right || InputManager.PlayerControls.UI.RightClick.triggered;

        if (InputManager.IsLastDeviceMouse)
        {

            InputManager.AddState(inputStateMouse);
        }

        FullPick(pickHalf);
    }

    public void OnPointerUp(PointerEventData eventData)
    {

        // Runs on every release, including after the quick-action path, which picked nothing.
        Unpick();

        if (InputManager.IsLastDeviceMouse)
        {

            InputManager.RemoveState(inputStateMouse);
        }
    }

    /// <summary>
    /// Registers the WASD trigger and the particle target before showing the drag visual; Unpick
    /// reverses each of these steps.
    /// </summary>
    public void FullPick(bool single)
    {

        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(gameObject);

        ParticleBoxManager.TargetToken = this;
        particleTrigger.TriggerApply();

        DraggerContainer.Instance.SetUp(Data.Sprite, Data.Color);
        TooltipManager.Instance.End();
        singleToken = single;
        currentPicked = this;

        SelectionFade();
    }

    public void Unpick()
    {
        // In case hotkeys are active
        HotkeyManager.HideHotkeyObjects();

        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);

        ParticleBoxManager.TargetToken = null;
        particleTrigger.TriggerRemove();

        TooltipManager.Instance.End();
        DraggerContainer.Instance.End();
        currentPicked = null;

        SelectionUnfade();
    }

    /// <summary>
    /// Halves the alpha to mark the held token; SelectionUnfade restores it to 1.
    /// </summary>
    public void SelectionFade()
    {

        var col = image.color;
        col.a = 0.5f;
        image.color = col;
    }

    public void SelectionUnfade()
    {

        var col = image.color;
        col.a = 1f;
        image.color = col;
    }

    public Transform GetPivot()
    {

        return pivot;
    }

    /// <summary>
    /// Anchors the tooltip at this transform and uses the side tooltip rather than the hover one.
    /// </summary>
    public void ShowTooltip()
    {

        TooltipManager.SetControllerPosition(this.transform.position);

        SideToolTipManager.Instance.SetUpToken(Data, count);
    }

    public void HideTooltip()
    {

        TooltipManager.Instance.End();
    }
    #endregion Interaction Flow Functions
}
