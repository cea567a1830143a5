/*
 * Movement operator that steers its entity toward the nearest other unit carrying a buff with Id
 * "Lover", the default Id used by LoverBuffEffect. Update refreshes the target every 0.2 seconds
 * and moves toward it each frame, or stands still when nothing is found.
 */
using System.Linq;
using UnityEngine;

public class LoverSeekerMovement : MovementOperator
{
    [SerializeField]
    private float searchRadius = 30f;
    /// <summary>
    /// Within this distance of the target, the unit stops instead of moving.
    /// </summary>
    private float stopRadius = .1f;
    private EntityController entity;
    private GraphicsContainer graphicsContainer;
    private Transform myTransform;
    private float refreshTimer;
    private EntityController target;

    protected override void Awake()
    {
        base.Awake();
        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        myTransform = entity.transform;
    }

    private void Update()
    {
        if (refreshTimer < Time.time)
        {
            // The search runs at most every 0.2 seconds; between searches the last found target is
            // kept.
            refreshTimer = Time.time + .2f;
            FindPair();
        }

        if (target)
        {
            MoveCaller(target.transform);
        }
        else
        {
            movementController.Move(Vector2.zero);
        }
    }

    private void MoveCaller(Transform target)
    {
        movementController.Rotate(myTransform.position.DirectionTo(target.position));

        if (Vector2.Distance(target.position, myTransform.position) < stopRadius)
        {
            movementController.Move(Vector2.zero);
        }
        else
        {
            // Moves along its own right axis, treated as its facing, after requesting a turn
            // toward the target.
            movementController.Move(myTransform.right);
        }

        graphicsContainer?.LookAt(target);
    }

    private void FindPair()
    {
        if (!TargetSelectionHelper.GetAllUnitsInRadius(myTransform.position, searchRadius, out var entityControllers))
        {
            target = null;
            return;
        }

        // The seeker itself does not need to hold the buff. Among units within searchRadius, the
        // closest one holding it is picked.
        var closestPartnerController = entityControllers.Where(x => x != entity).Select(x => x.GetComponent<BuffController>()).Where(x => x != null).Where(x => x.TryGetBuff("Lover", out var _)).OrderBy(x => Vector2.Distance(myTransform.position, x.transform.position)).FirstOrDefault();
        target = closestPartnerController?.GetComponent<EntityController>();
    }
}
