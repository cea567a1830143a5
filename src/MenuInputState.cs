/*
 * Pointer state with no overrides; it behaves exactly like PointerStateBase.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MenuInputState : PointerStateBase
{
    public MenuInputState(GameObject gameObject) : base(gameObject)
    {
    }

}
