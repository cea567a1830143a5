using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies toward the target, then turns back. If an owner exists, the return path bends up to 30
/// degrees toward it.
/// </summary>
public class BoomerangMove : ProjectileMove
{
    public float speed = 6f;
    public float speedReturnFactor = .5f;
    public float maxDuration;
    public EntityController boomerangOwner;
    public float reverseDelay = .3f;

    public Action OnReverse;

    private Rigidbody2D rb;
    private Vector3 reverseDir;
    private bool reversing;
    private bool spedUp;
    private MonoBehaviour projectileMonoRef;

    private Coroutine autoReturnRef;

    public override void Move(Vector3 target, IProjectileEntity projectile)
    {
        var trans = projectile.transform;
        var panto = target - trans.position;
        
        // Saved once at launch, so the basic return direction is always the reverse of the throw.
        reverseDir = trans.position - target;

        trans.right = panto;

        projectile.RigidBody.linearVelocity = panto.normalized * speed;
        this.rb = projectile.RigidBody;
        this.projectileMonoRef = projectile as MonoBehaviour;

        autoReturnRef = projectileMonoRef.StartCoroutine(AutoReverseTimer());
    }

    public override void MoveUpdate() { }

    public void Reverse(bool hard = false)
    {
        // A hard reverse turns at once with no delay. It still runs after a soft reverse, which
        // the maxDuration timer relies on.
        if (hard)
        {
            ReverseAct();
            reversing = true;
            return;
        }

        if (reversing)
            return;

        if (autoReturnRef != null)
            projectileMonoRef.StopCoroutine(autoReturnRef);

        // A soft reverse happens after a short slow-down. Later soft calls are ignored.
        projectileMonoRef.StartCoroutine(DelayReverseTimer());
        reversing = true;
    }

    private void ReverseAct()
    {
        var final = reverseDir;

        if (boomerangOwner)
        {
            var botPosition = rb.transform.position;
            var ownerPosition = boomerangOwner.transform.position;

            var secondaryPosition = new Ray2D((Vector2)botPosition, ((Vector2)reverseDir).normalized).GetPoint(1f);

            var angle1 = Mathf.Atan2(ownerPosition.y - botPosition.y, ownerPosition.x - botPosition.x) * Mathf.Rad2Deg;
            // Both angles are brought into the (-180, 180] range so they can be compared.
            angle1 = (angle1 + 360) % 360;

            if (angle1 > 180)
                angle1 -= 360;

            var angle2 = Mathf.Atan2(secondaryPosition.y - botPosition.y, secondaryPosition.x - botPosition.x) * Mathf.Rad2Deg;
            angle2 = (angle2 + 360) % 360;

            if (angle2 > 180)
                angle2 -= 360;
            
            // For example, owner at 170 and return at -170 gives -340. After wrapping this becomes
            // 20, then ×1.5 = 30, which is exactly at the clamp limit.
            var difference = angle1 - angle2;

            if (difference > 180f) // to get the shortest path
                difference -= 360f;
            if (difference < -180f)
                difference += 360f;

            difference *= 1.5f;
            difference = Mathf.Clamp(difference, -30f, 30f);

            final = Quaternion.AngleAxis(difference, Vector3.forward) * reverseDir;
        }

        rb.transform.right = final;
        // The return speed is speed × speedReturnFactor. With 6 and 0.5 that is 3.
        rb.linearVelocity = final.normalized * speed * speedReturnFactor;

        OnReverse?.Invoke();
    }

    private IEnumerator AutoReverseTimer()
    {
        yield return new WaitForSeconds(maxDuration);
        Reverse(true);
    }

    private IEnumerator DelayReverseTimer()
    {
        // Slows to return speed along the current heading before the turn.
        rb.linearVelocity = rb.transform.right.normalized * speed * speedReturnFactor;
        yield return new WaitForSeconds(reverseDelay);
        ReverseAct();
    }

    private float ModularClamp(float val, float min, float max)
    {
        while (val > 360)
            val -= 360;
        while (val < -360)
            val += 360;

        return Mathf.Clamp(val, min, max);
    }
}
