/*
 * Builds a PointerStateBase for this element and pushes it onto InputManager when the element is
 * selected with a non-mouse device, then removes it on deselect or disable. Cursor options offer
 * either a tooltip hotkey or a submit hotkey, depending on whether classic tooltips apply to this
 * scene. Selecting also plays a UI sound unless a tutorial gate, disableCursor or DisableSound
 * stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using Data;

public class SimpleButtonSelector : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] protected Vector3 offset;
    [SerializeField] private bool disableCursor;

    public InputStateBase InputState;
    public bool hotkeyNoOptions;
    public bool DisableSound;
    public bool handOffset;

    /// <summary>
    /// Set only by this class's Awake; subclasses that replace InputState without calling it keep
    /// their own cursor options.
    /// </summary>
    private bool ownsOptions;

 protected virtual void Awake()
 {
     ownsOptions = true;
     InputState = new PointerStateBase(gameObject)
     {
         Offset         = offset,
         CursorOptions  = BuildCursorOptions(),
         TooltipOffset  = handOffset,
         DisableCursor  = disableCursor
     };
 }
 
 List<(Sprite, string)> BuildCursorOptions()
 {
     List<(Sprite, string)> cursorOptions = new();
     // Options are added only when an ITooltipHaver is present and hotkeyNoOptions is off;
     // otherwise the list is empty.
     if (!hotkeyNoOptions && TryGetComponent<ITooltipHaver>(out _) )
     {
         
         // using shift or select depending on the mode
        if(ClassicTooltips.Enabled && ClassicTooltips.IsClassicScene(this.gameObject.scene) )
             cursorOptions.Add( (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift") );
        else
         cursorOptions.Add( (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect") ); // need select button
     }
     return cursorOptions;
 }

    private void OnDrawGizmosSelected()
    {
        Vector3 center;
        var rt = transform as RectTransform;
        if (rt != null)
        {
            // World-space corners: 0 = bottom-left, 2 = top-right
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            // The midpoint of the bottom-left and top-right corners is the rect's centre, so the
            // gizmo follows the pivot-independent centre.
            center = (corners[0] + corners[2]) / 2f;
        }
        else
        {
            center = transform.position;
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(center + offset, 0.2f);
    }
    
    private void OnDisable()
    {
        InputManager.RemoveState(InputState);

    }
    public virtual void OnSelect(BaseEventData eventData)
    {
       // Options are rebuilt on every non-mouse select, because the classic-tooltip setting may
       // have changed since Awake.
       if (!InputManager.IsLastDeviceMouse)
        {
       
            if (ownsOptions && InputState is PointerStateBase ps)
                ps.CursorOptions = BuildCursorOptions();
            InputManager.AddState(InputState);
        }

        // During a tutorial that blocks input, the state is still pushed but no sound plays.
        if (WickedSaveManager.CurrentGameMode == "Tutorial" &&
            TutorialManager.canUseInputsWhileTutorial == false && TutorialManager.Instance != null)
        {
            return;
        }
        
        if (disableCursor) return;
        if(!DisableSound)
            AudioMenuOpener.Play(SoundType.buttonUI);
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        // Removed whatever the device now, as the device may have changed since the select.
        InputManager.RemoveState(InputState);
    }
}
