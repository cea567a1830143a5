/*
 * Pointer state with no cursor hints of its own; entering only runs the base behaviour.
 */
using UnityEngine;

public class BlankInputState : PointerStateBase
{
    public BlankInputState(GameObject gameObject) : base(gameObject)
    {
    }

    public override void Enter()
    {
        base.Enter();
    }
}
