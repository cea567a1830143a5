/*
 * Adds a projectile targeter that ignores hits until a delay has passed since it was created, then
 * uses normal single-target checks and may also hit its owner.
 */
using UnityEngine;

public class DelayedTargeterInjector : ProjectileTargeterInjector
{
    [SerializeField] TargetType targetType;
    [SerializeField] float delay = 1f;
    public override ProjectileTargeter GetTargeter()
    {
        return new DelayedTargeter(targetType, delay);
    }
}

public class DelayedTargeter : SingleTargeter
{
    readonly float timer;

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        if (timer > Time.time) return false;
        return base.CheckHit(collision, owner, projectile);
    }

    public DelayedTargeter(TargetType targetType, float delay)
    {
        TargetType = targetType;
        // The delay counts from when GetTargeter builds the targeter, not from the first
        // collision.
        timer = Time.time + delay;
        canSelfTarget = true;
    }
}
