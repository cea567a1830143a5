/*
 * Moves a pet that chases the closest unit that TargetSelectionHelper returns, and falls back to
 * following the king. It runs away briefly after taking damage. Update rescans targets every 0.2s
 * and steers with MoveCaller. A damage hit with a unit within 3 units starts RunRoutine toward a
 * point away from it, and MaxTimer returns control to Update after at most 5 seconds. runningAway
 * blocks Update. stillRunningAway marks a run still in progress after that hand-back.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class PetKitingMovement : MovementOperator
{
    [SerializeField]
    private float searchRadius = 30f;

    [SerializeField]
    private float stopRadius = 1f;

    /// <summary>
    /// Both how close a unit must be to trigger running away and how far each run goes.
    /// </summary>
    private float dangerRadius = 3f;

    private EntityController entity;
    private Health health;
    private GraphicsContainer graphicsContainer;

    private Transform myTransform;

    private float refreshTimer;
    private EntityController target;

    private Coroutine maxTimerRef;
    private Coroutine runawayRef;

    private float runawayCooldownTimer;
    private bool runningAway;
    private bool stillRunningAway;

    private float refreshTimerAlly;
    private float realStopRadius;
    private Vector3 offset;

    protected override void Awake()
    {
        base.Awake();

        entity = gameObject.GetComponentPlugged<EntityController>();
        health = gameObject.GetComponentPlugged<Health>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();

        myTransform = entity.transform;
    }

    private void OnEnable()
    {
        health.OnChangedEvent += OnDamageTaken;
    }

    private void OnDisable()
    {
        health.OnChangedEvent -= OnDamageTaken;
    }

    private void Update()
    {
        // While running away, RunRoutine alone drives movement.
        if (runningAway)
        {
            return;
        }

        if (refreshTimer < Time.time)
        {
            refreshTimer = Time.time + 0.2f;

            FindTarget();
        }

        if (target)
        {
            // A king target gets a random offset. A chased unit gets zero offset.
            MoveCaller(target.transform.position + offset);
            return;
        }

        // A run that outlived MaxTimer is left moving instead of being stopped here.
        if (!stillRunningAway)
        {
            movementController.Move(Vector2.zero, 0);
        }
    }

    private bool MoveCaller(Vector3 targetPosition)
    {
        movementController.Rotate((Vector2)myTransform.position.DirectionTo(targetPosition));
        float distance = Vector2.Distance(targetPosition, myTransform.position);

        if (target)
        {
            graphicsContainer?.LookAt(target.transform);
        }
        else
        {
            graphicsContainer?.LookAt(targetPosition, false);
        }

        // Arrival is measured against realStopRadius: stopRadius for a found unit, 1 for the king
        // or a run point. The method returns true on arrival.
        if (distance < realStopRadius)
        {
            movementController.Move(Vector2.zero, 0);
            return true;
        }
        else
        {
            // The pet moves along its facing, which the Rotate call above points at the target.
            movementController.Move(myTransform.right, 0);
        }

        return false;
    }

    private void FindTarget()
    {
        if (!TargetSelectionHelper.GetClosestUnitInRadius(myTransform.position, searchRadius, out EntityController foundTarget, entity.Team, false))
        {
            FindAlly();
            return;
        }

        target = foundTarget;
        stillRunningAway = false;

        realStopRadius = stopRadius;

        offset = Vector3.zero;

        // Finding a unit cancels a run that is still going after MaxTimer released Update.
        if (runawayRef != null)
        {
            StopCoroutine(runawayRef);
        }
    }

    private void FindAlly()
    {
        // Retargets the king at most every 2 seconds, so the random offset is not re-rolled on
        // every 0.2s scan.
        if (refreshTimerAlly > Time.time)
        {
            return;
        }

        if (!KingController.Instance)
        {
            return;
        }

        target = KingController.Instance.GetComponent<EntityController>();
        stillRunningAway = false;

        realStopRadius = 1;

        refreshTimerAlly = Time.time + 2;

        offset = Random.insideUnitCircle * 2.5f;
    }

    private void OnDamageTaken(float damage)
    {
        // Only positive damage and hits outside the 3-second cooldown trigger a run.
        if (damage <= 0)
        {
            return;
        }

        if (runawayCooldownTimer > Time.time)
        {
            return;
        }

        Runaway();
    }

    private void Runaway()
    {
        // Damage with no unit within dangerRadius causes no run.
        if (!TargetSelectionHelper.GetClosestUnitInRadius(myTransform.position, dangerRadius, out EntityController foundTarget, entity.Team, false))
        {
            return;
        }

        if (runawayRef != null)
        {
            StopCoroutine(runawayRef);
        }

        if (maxTimerRef != null)
        {
            StopCoroutine(maxTimerRef);
        }

        Vector2 runTarget = Vector2.zero;

        // One rotation of +45° or -45° is chosen per run and applied repeatedly.
        Quaternion newAngle = Quaternion.AngleAxis(Random.value > 0.5f ? 45f : -45f, Vector3.forward);
        Vector3 newDirection = (transform.position - foundTarget.transform.position).normalized;

        // Tries up to four directions: straight away, then 45°, 90° and 135° off. It takes the
        // first point dangerRadius out that is on screen. If none is, it keeps the 135° point.
        for (int i = 0; i < 4; i++)
        {
            Ray2D ray = new(transform.position, newDirection);
            runTarget = ray.GetPoint(dangerRadius);

            if (CombatSpawner.Instance.IsOnScreen(runTarget))
            {
                break;
            }

            newDirection = newAngle * newDirection;
        }

        // Clearing the target makes MoveCaller face the run point instead of a unit.
        target = null;

        runningAway = true;
        stillRunningAway = true;
        // Also starts the 3-second window in which further damage cannot trigger a run.
        runawayCooldownTimer = Time.time + 3;

        realStopRadius = 1;

        runawayRef = StartCoroutine(RunRoutine(runTarget));
        maxTimerRef = StartCoroutine(MaxTimer());
    }

    private IEnumerator RunRoutine(Vector3 runTarget)
    {
        while (true)
        {
            if (MoveCaller(runTarget))
            {
                break;
            }

            yield return null;
        }

        // Arrival before the 5-second limit cancels the timer and ends the run completely.
        if (maxTimerRef != null)
        {
            StopCoroutine(maxTimerRef);
        }

        runningAway = false;
        stillRunningAway = false;
    }

    private IEnumerator MaxTimer()
    {
        yield return new WaitForSeconds(5);

        // Only runningAway is released. stillRunningAway stays set, so RunRoutine keeps moving
        // until it arrives or FindTarget stops it.
        runningAway = false;
    }
}
