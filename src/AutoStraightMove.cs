/*
 * Builds and runs a projectile movement that flies straight. The injector copies its tuned values
 * into a fresh AutoStraightMove for each projectile. Move picks a heading once, and MoveUpdate
 * then eases the speed from speed to speedEnd over duration seconds.
 */
using BRAVETOR.Utilities;
using UnityEngine;

public class AutoStraightMoveInjector : ProjectileMoveInjector
{
    [SerializeField]
    private float speed = 6f;
    [SerializeField]
    private float speedEnd = 6f;
    [SerializeField]
    private float duration;

    public override ProjectileMove GetMove ()
    {
        return new AutoStraightMove
        {
            speed = speed,
            duration = duration,
            speedEnd = speedEnd,
        };
    }
}
public class AutoStraightMove : ProjectileMove
{
    public float speed = 6f;
    public float speedEnd = 6f;
    public float duration;

    private float timePassed;
    private Rigidbody2D rb;
    private Vector2 right;
    private bool active;

    public override void Move (Vector3 target, IProjectileEntity projectile)
    {
        var movement = projectile.RigidBody;
        Transform trans = ((Component)projectile).transform;
        // Vector3.one * -100 is the no-target value SmartAutoLaucher passes; in that case the
        // heading falls back to the nearest unit found within 30 units.
        if (target != Vector3.one * -100f)
        {
            SetUp(movement, target - trans.position);
            return;
        }

        if (TargetSelectionHelper.GetClosestUnitInRadius(trans.position, 30f, out EntityController closestEnemy, trans.GetComponent<EntityController>().Team, false))
        {
            SetUp(movement, closestEnemy.transform.position - trans.position);
            return;
        }

        // This fallback leaves active false, so MoveUpdate never changes the speed.
        movement.linearVelocity = trans.right * speed;
    }

    public override void MoveUpdate ()
    {
        if (!active || duration == 0f || timePassed > duration)
        {
            return;
        }

        timePassed += Time.deltaTime;
        // Clamping holds the lerp at speedEnd; e.g. speed 6, speedEnd 2 and duration 1 give a
        // speed of 4 after 0.5 s. A duration of 0 keeps the launch speed.
        timePassed = Mathf.Min(timePassed, duration);
        rb.linearVelocity = right * Mathf.Lerp(speed, speedEnd, timePassed / duration);
    }

    private void SetUp (Rigidbody2D projectileRigidBody, Vector2 direction)
    {
        projectileRigidBody.transform.right = direction;
        projectileRigidBody.linearVelocity = direction.normalized * speed;
        right = direction.normalized;
        rb = projectileRigidBody;
        active = true;
    }
}
