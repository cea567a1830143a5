/*
 * Projectile movement that flies toward a point and then turns back. Move sets the outbound
 * velocity, stores the opposite direction and starts a coroutine on the projectile's MonoBehaviour
 * that forces a hard turn after maxDuration. Reverse turns back at once when hard, or otherwise
 * after reverseDelay. ReverseAct bends the return direction toward boomerangOwner by at most 30
 * degrees, sets the return speed to speed times speedReturnFactor and raises OnReverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomerangMove : ProjectileMove
{
    public float speed = 6f;
    public float speedReturnFactor = .5f;
    public float maxDuration;
    public EntityController boomerangOwner;
    public float reverseDelay = .3f;

    /// <summary>
    /// Raised every time ReverseAct turns the projectile, whether the turn was hard or delayed.
    /// </summary>
    public Action OnReverse;

    private Rigidbody2D rb;
    /// <summary>
    /// Vector from the target back to the launch position, captured in Move; it is the base return
    /// direction before any bending toward the owner.
    /// </summary>
    private Vector3 reverseDir;
    /// <summary>
    /// Once set, later soft Reverse calls return early; hard calls ignore it.
    /// </summary>
    private bool reversing;
    private bool spedUp;
    private MonoBehaviour projectileMonoRef;

    private Coroutine autoReturnRef;

    public override void Move(Vector3 target, IProjectileEntity projectile)
    {
        var projectileTransform = projectile.transform;
        var toTarget = target - projectileTransform.position;
        
        reverseDir = projectileTransform.position - target;

        projectileTransform.right = toTarget;

        projectile.RigidBody.linearVelocity = toTarget.normalized * speed;
        this.rb = projectile.RigidBody;
        // Coroutines are started on this reference, so the projectile must also be a
        // MonoBehaviour.
        this.projectileMonoRef = projectile as MonoBehaviour;

        autoReturnRef = projectileMonoRef.StartCoroutine(AutoReverseTimer());
    }

    public override void MoveUpdate() { }

    public void Reverse(bool hard = false)
    {
        // A hard reverse turns immediately, even when a turn has already happened.
        if (hard)
        {
            ReverseAct();
            reversing = true;
            return;
        }

        if (reversing)
            return;

        // A soft reverse cancels the auto-return timer so it cannot cause a second turn later.
        if (autoReturnRef != null)
            projectileMonoRef.StopCoroutine(autoReturnRef);

        projectileMonoRef.StartCoroutine(DelayReverseTimer());
        reversing = true;
    }

    private void ReverseAct()
    {
        var returnDir = reverseDir;

        if (boomerangOwner)
        {
            var boomerangPosition = rb.transform.position;
            var ownerPosition = boomerangOwner.transform.position;

            // A point one unit along reverseDir, so its angle from the boomerang is the angle of
            // reverseDir.
            var secondaryPosition = new Ray2D((Vector2)boomerangPosition, ((Vector2)reverseDir).normalized).GetPoint(1f);

            var ownerAngle = Mathf.Atan2(ownerPosition.y - boomerangPosition.y, ownerPosition.x - boomerangPosition.x) * Mathf.Rad2Deg;
            // Together with the next step, this maps the angle into the range (-180, 180].
            ownerAngle = (ownerAngle + 360) % 360;

            if (ownerAngle > 180)
                ownerAngle -= 360;

            var returnAngle = Mathf.Atan2(secondaryPosition.y - boomerangPosition.y, secondaryPosition.x - boomerangPosition.x) * Mathf.Rad2Deg;
            returnAngle = (returnAngle + 360) % 360;

            if (returnAngle > 180)
                returnAngle -= 360;
            
            // Example: owner at 170 and return at -170 gives 340, which wraps to -20, the shorter
            // turn.
            var difference = ownerAngle - returnAngle;

            if (difference > 180f) // to get the shortest path
                difference -= 360f;
            if (difference < -180f)
                difference += 360f;

            // Example: a difference of 30 becomes 45 and is clamped to 30. A difference of -8
            // becomes -12.
            difference *= 1.5f;
            difference = Mathf.Clamp(difference, -30f, 30f);

            // The turn is about the z axis, so the return direction stays in the 2D plane.
            returnDir = Quaternion.AngleAxis(difference, Vector3.forward) * reverseDir;
        }

        rb.transform.right = returnDir;
        rb.linearVelocity = returnDir.normalized * speed * speedReturnFactor;

        OnReverse?.Invoke();
    }

    private IEnumerator AutoReverseTimer()
    {
        yield return new WaitForSeconds(maxDuration);
        Reverse(true);
    }

    private IEnumerator DelayReverseTimer()
    {
        // During the delay the projectile keeps its current heading at the slower return speed,
        // and ReverseAct turns it afterwards.
        rb.linearVelocity = rb.transform.right.normalized * speed * speedReturnFactor;
        yield return new WaitForSeconds(reverseDelay);
        ReverseAct();
    }

    /// <summary>
    /// Brings the angle into [-360, 360] by whole turns, then clamps it to [min, max].
    /// </summary>
    private float ModularClamp(float angle, float min, float max)
    {
        while (angle > 360)
            angle -= 360;
        while (angle < -360)
            angle += 360;

        return Mathf.Clamp(angle, min, max);
    }
}
