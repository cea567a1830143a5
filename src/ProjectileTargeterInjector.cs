/*
 * On Awake, registers itself with a sibling IInjectorReceiver, which calls GetTargeter on each
 * launch.
 */
using UnityEngine;

public abstract class ProjectileTargeterInjector : MonoBehaviour
{
    public abstract ProjectileTargeter GetTargeter();

    protected virtual void Awake()
    {
        GetComponent<IInjectorReceiver>()?.ChangeTargeter(this);
    }
}
