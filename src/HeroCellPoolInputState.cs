/*
 * Pointer state for the hero cell pool, whose cursor hints offer Submit to select and Tooltip for
 * details.
 */
using UnityEngine;

public class HeroCellPoolInputState : PointerStateBase
{
    public HeroCellPoolInputState(GameObject gameObject) : base(gameObject)
    {
    }

    public override void Enter()
    {
        CursorOptions = new()
        {
            (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
            (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift")
        };
        base.Enter();
    }
}
