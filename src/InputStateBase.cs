/*
 * Base for input states that are added and removed through InputManager; each one is entered, fed
 * actions and exited.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public abstract class InputStateBase
{
    public GameObject     GameObject;
    public InputStateBase FatherState;
    public bool IsStrongEnter;


    public InputStateBase(GameObject gameObject)
    {
        this.GameObject = gameObject;
    }

    public abstract void Enter();

    public abstract bool ReceiveInput(InputAction inputAction);

    public abstract void Exit();

    /// <summary>
    /// Removes this state, then each FatherState up the chain in turn.
    /// </summary>
    public virtual void RemoveRecursive()
    {
        InputManager.RemoveState(this);
        if (FatherState != null)
        {
            FatherState.RemoveRecursive();
        }
    }
}
