using UnityEngine;

/// <summary>
/// Turns the projectile toward the target and sends it straight on at a constant speed.
/// </summary>
public class StraightMove : ProjectileMove
{
    private readonly float speed;

    public StraightMove(float speed)
    {
        this.speed = speed;
    }

    public override void Move(Vector3 target, IProjectileEntity projectile)
    {
        Transform trans = ((Component)projectile).transform;
        Vector2 direction = target - trans.position;
        trans.right = direction;
        projectile.RigidBody.linearVelocity = direction.normalized * speed;
    }

    public override void MoveUpdate()
    {
    }
}
