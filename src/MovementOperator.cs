using UnityEngine;

/// <summary>
/// A movement behaviour steering its unit through the MovementController, which can turn all its
/// operators off and on together.
/// </summary>
public class MovementOperator : MonoBehaviour
{
    protected MovementController movementController;

    protected virtual void Awake()
    {
        movementController = gameObject.GetComponentPlugged<MovementController>();
        if (movementController)
        {
            movementController.RegisterOperator(this);
        }
    }

    protected virtual void OnDestroy()
    {
        if (movementController)
        {
            movementController.RemoveOperator(this);
        }
    }
}
