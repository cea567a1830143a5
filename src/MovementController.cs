/*
 * Drives a Rigidbody2D from direction input. Move sets velocity from a speed recomputed from the
 * entity's mSpeed and mSlow attributes. Rotate and RotateAngle turn the transform at a capped
 * rate, and LockMovement and UnlockMovement pause and restore movement. Speed and mass are
 * refreshed whenever those attributes change or the lock state flips.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Audio;

public class MovementController : MonoBehaviour
{
    [SerializeField]
    private float baseSpeed = 2f;
    [SerializeField]
    private float rotationSpeed = 270f;
    [SerializeField]
    private bool lookAtMoveDirection = true;
    /// <summary>
    /// Floor for the computed speed. Awake sets it to 0 when baseSpeed is not positive, so such
    /// units are not given a minimum speed.
    /// </summary>
    private float minSpeed = 0.5f;
    public float OriginalMass;
    public Rigidbody2D Body;
    private float currentSpeed;
    private bool isMovementLocked;
    private GraphicsContainer graphics;
    private AttributeController attributeController;
    /// <summary>
    /// Body type captured in Awake; UnlockMovement restores it after a hard stop has made the body
    /// Kinematic.
    /// </summary>
    private RigidbodyType2D bodyType;
    private List<MovementOperator> movementOperators = new List<MovementOperator>();

    private bool isMoving;
    public Action OnMove;
    private bool isSlowed;
    private float movementBufferTimer;

    public bool CanMove() => !isMovementLocked;

    public float GetBaseSpeed() => baseSpeed;
    public float GetSpeed() => currentSpeed;
    public bool IsSlowed() => isSlowed;

    public void SetMinMovement(float newValue) => minSpeed = newValue;

    #region Awake
    private void Awake()
    {
        Body = GetComponent<Rigidbody2D>();
        OriginalMass = Body.mass;
        bodyType = Body.bodyType;

        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        graphics = gameObject.GetComponentPlugged<GraphicsContainer>();

        if (baseSpeed <= 0)
        {
            minSpeed = 0;
        }
    }
    #endregion
    #region Start
    private System.Collections.IEnumerator Start()
    {
        attributeController.OnAttributeChange += UpdateSpeed;
        yield return null;

        UpdateSpeed();
    }
    #endregion

    public void RegisterOperator(MovementOperator mOperator)
    {
        if (movementOperators.Contains(mOperator)) return;
        movementOperators.Add(mOperator);
    }
    public void RemoveOperator(MovementOperator mOperator)
    {
        movementOperators.Remove(mOperator);
    }
    public void SetOperators(bool newState)
    {
        foreach (var item in movementOperators)
        {
            item?.gameObject?.SetActive(newState);
        }
    }

    public void LockMovement(bool hardStop = false)
    {
        if (graphics)
            graphics.StopMovement();

        if (Body.bodyType == RigidbodyType2D.Dynamic)
            Body.linearVelocity = Vector2.zero;

        isMovementLocked = true;
        if (hardStop) Body.bodyType = RigidbodyType2D.Kinematic;

        // Recomputes speed so that the locked state raises the mass right away.
        UpdateSpeed();
    }

    public void UnlockMovement()
    {
        if (graphics)
            graphics.StartMovement();

        if (Body)
            Body.bodyType = bodyType;

        isMovementLocked = false;

        UpdateSpeed();
    }

    public void Move(Vector2 direction, float moveBoost = 0)
    {
        if (isMovementLocked) return;
        if (direction == Vector2.zero)
        {
            Body.linearVelocity = Vector2.zero;
            return;
        }

        // Direction is normalized, so diagonal input is not faster: currentSpeed 2 and moveBoost 1
        // give a velocity of length 3.
        float speed = currentSpeed + moveBoost;

        Body.linearVelocity = direction.normalized * speed;

        if (graphics && lookAtMoveDirection)
            graphics.LookAt(transform.position + (Vector3)direction);

        isMoving = true;
        // OnMove fires only after Move has kept being called for about 0.1 seconds, because
        // LateUpdate pushes the timer 0.1 s ahead on every frame without a Move call.
        if (Time.time > movementBufferTimer)
            OnMove?.Invoke();
    }

    void LateUpdate()
    {
        if (!isMoving)
            movementBufferTimer = Time.time + 0.1f;
        isMoving = false;
    }

    public void Rotate(Vector2 direction)
    {
        if (isMovementLocked) return;
        if (direction == Vector2.zero)
            return;

        // The target angle is then approached by at most rotationSpeed * deltaTime degrees per
        // frame, for example 270 * 0.02 = 5.4 degrees.
        float angle = GetAngleFromVector(direction);

        // Rotacionar suavemente - Motive
        angle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, angle, rotationSpeed * Time.deltaTime);

        transform.eulerAngles = new Vector3(0, 0, angle);
    }

    /// <summary>
    /// Angle in degrees from the positive x axis: (0, 1) gives 90.
    /// </summary>
    public static float GetAngleFromVector(Vector3 vector) => Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;

    public void RotateAngle(float angle)
    {
        if (isMovementLocked) return;
        // An angle of exactly 0 is treated as no input and ignored.
        if (angle == 0)
            return;

        // Rotacionar suavemente - Motive
        angle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, angle, rotationSpeed * Time.deltaTime);

        transform.eulerAngles = new Vector3(0, 0, angle);
    }

    void UpdateSpeed(string attKey)
    {
        // Only changes to mSpeed or mSlow trigger a recalculation.
        if (attKey != "mSpeed" && attKey != "mSlow") return;

        UpdateSpeed();
    }
    public void UpdateSpeed()
    {
        AttributeValue speed = attributeController.GetAttribute("mSpeed");
        AttributeValue slow = attributeController.GetAttribute("mSlow");
        // Any positive flat or multiplier slow counts as slowed.
        isSlowed = slow.Flat > 0 || slow.Mult > 0;

        // Slowed or locked bodies get five times their original mass; for example, a mass of 1
        // becomes 5.
        Body.mass = isSlowed || isMovementLocked ? OriginalMass * 5 : OriginalMass;

        AttributeValue speedSum = new AttributeValue(baseSpeed, 0) + speed - slow;

        // The combined value is floored at minSpeed, so even a heavy slow leaves a speed of at
        // least 0.5 by default.
        currentSpeed = Mathf.Max(speedSum.Value, minSpeed);
    }
}
