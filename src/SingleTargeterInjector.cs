/*
 * Builds a new SingleTargeter with the inspector-set target type on every call, so its used state
 * is never shared.
 */
using UnityEngine;


public class SingleTargeterInjector : ProjectileTargeterInjector
{
    [SerializeField]
    private TargetType targetType;

    public override ProjectileTargeter GetTargeter()
    {
        return new SingleTargeter()
        {
            TargetType = targetType,
        };
    }
}
