/*
 * Builds a ButtonOptionInputState from the left and right buttons and the gizmo offset, and pushes
 * it onto InputManager while this element is selected. Deselecting or disabling removes it again.
 * A tooltip hotkey cursor option is added only when an ITooltipHaver component sits on the same
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonOptionSelector : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Button leftButton;
    [SerializeField] private Button rightButton;
    [SerializeField] private Vector3 offset;
    public InputStateBase InputState;
    
 private void Awake()
 {
    List<(Sprite, string)> cursorOptions = new();
    if(TryGetComponent<ITooltipHaver>(out _))
        cursorOptions.Add( (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));

    // The state is created once in Awake, so buttons or offset changed later in the inspector are
    // not picked up at runtime.
    InputState =  new ButtonOptionInputState(gameObject, leftButton,rightButton)
    {
        Offset = offset,
        CursorOptions = cursorOptions
    };
}

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position+ offset, 0.2f);
    }
    
    private void OnDisable()
    {
        InputManager.RemoveState(InputState);
    }
    public virtual void OnSelect(BaseEventData eventData)
    {
        AudioMenuOpener.Play(Data.SoundType.buttonUI);
 
        // Adding the state on select pairs with RemoveState in OnDeselect and OnDisable, so the
        // state does not outlive the selection.
        InputManager.AddState(InputState);
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        InputManager.RemoveState(InputState);
    }
}
