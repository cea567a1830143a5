/*
 * Steers this entity toward a followed transform plus an offset. It stops inside stopRadius and
 * scales the speed passed to Move with distance, relative to the controller's base speed.
 */
using UnityEngine;

public class PointFollowerMovement : MovementOperator
{
    [SerializeField]
    private float stopRadius = 0.1f;

    private Transform followPoint = null;
    private Vector3 offset;

    private void Update()
    {
        if (!followPoint) return;

        Vector3 followPos = followPoint.position + offset;

        float distance = Vector3.Distance(transform.position, followPos);

        Vector3 dir = distance > stopRadius ? transform.position.DirectionTo(followPos) : Vector3.zero;

        // Lerp clamps its factor: at distance 0 this is -0.6, at 0.15 it is 0.275, and from 0.3 on
        // it is 1 + distance.
        float desiredMaxSpeed = Mathf.Lerp(-0.6f, 1f + distance, distance / 0.3f);

        float baseSpeed = movementController.GetSpeed();

        // With base speed 2 and distance 1, min(5, 6) - 2 gives 3, the cap above base; at distance
        // 0.15, min(5, 2.55) - 2 gives 0.55.
        float speed = Mathf.Min(baseSpeed + 3f, baseSpeed * (1f + desiredMaxSpeed)) - baseSpeed;

        if (movementController.IsSlowed())
        {
            speed /= 2;
        }

        movementController.Move(dir, speed);
    }

    public void SetTarget(Transform point)
    {
        followPoint = point;
    }

    public void SetOffset(Vector3 newOffset)
    {
        offset = newOffset;
    }

    public void ShiftFollowPos(float value)
    {
        if (!followPoint) return;

        // Scales the followed transform's own local position, which moves the point itself rather
        // than the offset.
        followPoint.localPosition *= value;
    }
}
