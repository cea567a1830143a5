/*
 * On Awake, registers itself with a sibling IInjectorReceiver, which then calls GetMove.
 */
using UnityEngine;


public abstract class ProjectileMoveInjector : MonoBehaviour
{
    public abstract ProjectileMove GetMove();

    protected virtual void Awake()
    {
        GetComponent<IInjectorReceiver>()?.ChangeMovement(this);
    }
}
