/*
 * Pluggable hit rule that decides whether a collider counts as a hit for the projectile.
 */
using UnityEngine;

public abstract class ProjectileTargeter
{
    public abstract bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile);
}
