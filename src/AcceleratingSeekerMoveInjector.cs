/*
 * Drives a projectile that starts aimed at a point, speeds up over a set time and steers toward a
 * unit picked by TargetSelectionHelper. Each GetMove call copies the injector's serialized
 * settings into a new AcceleratingSeekerMove, so every projectile has its own timer and target.
 * Move must run first, because it caches the transform, Rigidbody2D and EntityController that
 * MoveUpdate uses. Each frame MoveUpdate retargets, turns, and then sets the velocity along the
 * new facing.
 */
using UnityEngine;

public class AcceleratingSeekerMoveInjector : ProjectileMoveInjector
{
    [SerializeField]
    private float speedStart;
    [SerializeField]
    private float speedEnd = 12;
    [SerializeField]
    private float duration = 3;
    [SerializeField]
    private float rotationSpeed = 180;

    public override ProjectileMove GetMove()
    {
        return new AcceleratingSeekerMove() { SpeedStart = speedStart, SpeedEnd = speedEnd, Duration = duration, RotationSpeed = rotationSpeed };
    }
}

public class AcceleratingSeekerMove : ProjectileMove
{
    public float SpeedStart;
    public float SpeedEnd;
    public float Duration;
    public float RotationSpeed = 180;

    private float timePassed = 0;
    private Rigidbody2D rb;

    private EntityController entityController;
    private EntityController entityTarget;

    private Transform myTransform;
    private Transform seekTarget;

    public override void Move(Vector3 target, IProjectileEntity projectile)
    {
        myTransform = projectile.transform;
        // Setting transform.right points the projectile at the aim point; all later velocity
        // follows transform.right.
        myTransform.right = target - myTransform.position;
        projectile.RigidBody.linearVelocity = myTransform.right * SpeedStart;

        entityController = myTransform.GetComponent<EntityController>();
        rb = projectile.RigidBody;
    }

    public override void MoveUpdate()
    {
        UpdateTarget();
        Rotate();

        timePassed += Time.deltaTime;
        // Lerp clamps its factor to 0..1, so speed stays at SpeedEnd once Duration has passed. For
        // example, with start 0, end 12 and duration 3, the speed is 6 at 1.5 s.
        rb.linearVelocity = myTransform.right * Mathf.Lerp(SpeedStart, SpeedEnd, timePassed / Duration);
    }

    private void UpdateTarget()
    {
        // The current target is kept while it still exists and its Team differs from the
        // projectile's. Otherwise a new search runs.
        if (entityTarget && entityController.Team != entityTarget.Team)
        {
            return;
        }

        seekTarget = null;

        // The search radius is fixed at 30 world units.
        float range = 30;

        // If no unit is found, seekTarget stays null, so Rotate does nothing and the projectile
        // keeps its heading.
        if (!TargetSelectionHelper.GetClosestUnitInRadius(myTransform.position, range, out entityTarget, entityController.Team)) return;
        seekTarget = entityTarget.transform;
    }

    private void Rotate()
    {
        if (!seekTarget) return;

        var targetAngle = GetAngleFromVector(myTransform.position.DirectionTo(seekTarget.position));

        // MoveTowardsAngle turns at most RotationSpeed × deltaTime degrees per frame, taking the
        // short way across the 360° wrap. At 180°/s and 60 fps, that is 3° per frame.
        targetAngle = Mathf.MoveTowardsAngle(myTransform.eulerAngles.z, targetAngle, RotationSpeed * Time.deltaTime);

        myTransform.eulerAngles = new Vector3(0, 0, targetAngle);
    }

    public static float GetAngleFromVector(Vector3 vector)
    {
        // Atan2 gives -180..180 degrees, measured counter-clockwise from +x, which matches a z
        // rotation that points transform.right along the vector.
        return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
    }
}
