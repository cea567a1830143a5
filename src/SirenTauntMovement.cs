/*
 * A movement operator that, while it exists, steers its entity toward TauntPosition every frame
 * through the plugged MovementController. Awake calls SetOperators(false) on the controller and
 * registers itself. OnDestroy halts movement and calls SetOperators(true).
 */
using UnityEngine;

public class SirenTauntMovement : MovementOperator
{
    public Vector2 TauntPosition { get; set; } = Vector2.zero;

    private float stopRadius = 0.1f;

    private EntityController entity;
    private Transform myTransform;

    private GraphicsContainer graphicsContainer;

    protected override void Awake()
    {
        this.movementController = gameObject.GetComponentPlugged<MovementController>();
        movementController.SetOperators(false);
        movementController.RegisterOperator(this);

        entity = gameObject.GetComponentPlugged<EntityController>();
        myTransform = entity.transform;

        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // A zero move is issued before handing control back, so the entity does not keep its last
        // taunt velocity.
        movementController.Move(Vector2.zero, 0);
        movementController.SetOperators(true);
    }

    private void Update()
    {
        MoveCaller(TauntPosition);
    }

    private void MoveCaller(Vector2 targetPos)
    {
        // The rotation is requested first, and the move below goes along myTransform.right.
        movementController.Rotate(myTransform.position.DirectionTo(targetPos));

        // Within stopRadius (0.1 units) the entity is halted instead of being pushed past the
        // point.
        if (Vector2.Distance(targetPos, myTransform.position) < stopRadius)
        {
            movementController.Move(Vector2.zero, 0);
        }
        else
        {
            movementController.Move(myTransform.right, 0);
        }

        graphicsContainer?.LookAt(targetPos, false);
      
        return;
    }
}
