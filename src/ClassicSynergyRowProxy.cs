using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// Lets a synergy row open its synergy tooltip from controller input: while the row is
/// selected by a non-mouse device, the tooltip hotkey opens it.
public class ClassicSynergyRowProxy : MonoBehaviour, ISelectHandler, IDeselectHandler, ITooltipHaver
{
    public SynergyData Synergy;
    public int Amount;

    /// Replaces the row's own tooltip entirely when set.
    public System.Action ShowOverride;

    /// Mirrors the cursor's hand while the row's input state is entered.
    public bool MirrorCursor;

    private SynergyRowInputState inputState;

    private void Awake() => inputState = new SynergyRowInputState(gameObject, this);

    public void OnSelect(BaseEventData eventData)
    {
        // Mouse users keep hover tooltips; the input state is only for controller selection.
        if (InputManager.IsLastDeviceMouse) return;
        InputManager.AddState(inputState);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (InputManager.IsLastDeviceMouse) return;
        // Also skipped for the mouse, so a state added before a switch to the mouse stays until a
        // non-mouse deselect.
        InputManager.RemoveState(inputState);
    }

    private class SynergyRowInputState : PointerStateBase
    {
        private readonly ClassicSynergyRowProxy row;

        public SynergyRowInputState(GameObject gameObject, ClassicSynergyRowProxy row) : base(gameObject) => this.row = row;

        public override void Enter()
        {
            // Set before base.Enter so the cursor shows the tooltip hotkey prompt.
            CursorOptions = new[] { (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift") }.ToList();
            base.Enter();
            if (row.MirrorCursor) Cursor?.MirrorHand();
        }

        public override bool ReceiveInput(InputAction inputAction)
        {
            // Any other input returns false, letting it pass through to other handlers.
            if (inputAction != InputManager.PlayerControls.ShopActions.OpenTooltip) return false;
            row.ShowTooltip();
            return true;
        }
    }

    public void ShowTooltip()
    {
        if (ShowOverride != null)
        {
            ShowOverride();
            return;
        }
        if (!Synergy) return;
        // Places the tooltip at the row, since controller input has no pointer position.
        TooltipManager.SetControllerPosition(transform.position);
        TooltipManager.Instance?.SetUpSynergy(Synergy, Amount);
    }

    public void HideTooltip() => TooltipManager.Instance?.End();
}
