/*
 * Pluggable projectile movement: Move starts travel toward a target, and MoveUpdate continues it.
 */
using UnityEngine;

public abstract class ProjectileMove
{
    public abstract void Move(Vector3 target, IProjectileEntity projectile);
    public abstract void MoveUpdate();
}
