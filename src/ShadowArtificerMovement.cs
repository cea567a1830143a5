/*
 * Steers an entity toward a target it picks again at most every 0.2 seconds. While its armor is
 * below 2, it goes for the nearest skill tagged artificerscrap and stops right on it. Otherwise it
 * heads near the closest artificerturret-tagged unit, or else the closest unit. Update rotates
 * toward the goal point and moves until within actualStopRadius, and stops when there is no
 * target.
 */
using System.Linq;
using UnityEngine;


public class ShadowArtificerMovement : MovementOperator
{
    [SerializeField] private float searchRadius = 30;
    [SerializeField] private float stopRadius = 1;

    private float actualStopRadius = 1;

    private EntityController entity;
    private EntityController target;
    private GraphicsContainer graphicsContainer;

    private AttributeController attributeController;

    private Transform myTransform;

    private Vector2 turretRandomPos;
    private float refreshTimer;

    protected override void Awake()
    {
        base.Awake();

        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        myTransform = entity.transform;
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    // Update is called once per frame
    void Update()
    {
        Selection();

        if (target)
        {
            MoveCaller(target.transform);
        }
        else
        {
            movementController.Move(Vector2.zero, 0);
        }
    }

    void Selection()
    {
        // Limits target searches to one every 0.2 seconds; between searches the last target and
        // offset are kept.
        if (refreshTimer >= Time.time)
        {
            return;
        }

        refreshTimer = Time.time + .2f;

        // Once the armor value reaches 2, scrap is no longer sought.
        if (attributeController.GetAttribute("armor").Value < 2 &&
            TargetSelectionHelper.GetAllSkillsInRadius(myTransform.position, searchRadius, out var skills))
        {
            target = skills
                .Where(x => x.IsOfTag("artificerscrap"))
                .OrderBy(x => Vector2.Distance(x.transform.position, transform.position))
                .FirstOrDefault();

            if (target)
            {
                // A stop radius of 0 and no offset make it keep moving right onto the scrap.
                actualStopRadius = 0;
                turretRandomPos = Vector2.zero;
                return;
            }
        }

        actualStopRadius = stopRadius;

        if (TargetSelectionHelper.GetAllUnitsInRadius(myTransform.position, searchRadius, out var entities, entity.Team))
        {
            target = entities
                .Where(x => x.IsOfTag("artificerturret"))
                .OrderBy(x => Vector2.Distance(x.transform.position, transform.position))
                .FirstOrDefault();

            if (target)
            {
                // A new random offset within radius 2 is drawn on each search, so the goal point
                // near a turret shifts every 0.2 seconds.
                turretRandomPos = Random.insideUnitCircle * 2;
                return;
            }
        }

        turretRandomPos = Vector2.zero;
        // The last fallback; if it finds nothing, target may be null and Update stops the entity.
        TargetSelectionHelper.GetClosestUnitInRadius(myTransform.position, searchRadius, out target, entity.Team, false);
    }

    void MoveCaller(Transform target)
    {
        var position = ((Vector2)target.position) + turretRandomPos;

        movementController.Rotate(myTransform.position.DirectionTo(position));


        if (Vector2.Distance(position, myTransform.position) < actualStopRadius)
        {
            movementController.Move(Vector2.zero, 0);
        }
        else
        {
            // Moves along the transform's right axis rather than along the computed direction.
            movementController.Move(myTransform.right, 0);
        }

        graphicsContainer?.LookAt(target, .2f);
    }


}
