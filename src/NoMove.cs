using UnityEngine;

/// <summary>
/// Leaves the projectile where it was launched, as for pick-ups that wait to be touched.
/// </summary>
public class NoMove : ProjectileMove
{
    public override void Move(Vector3 target, IProjectileEntity projectile)
    {
    }

    public override void MoveUpdate()
    {
    }
}
