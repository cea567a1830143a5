/*
 * Moves this object under the entity's graphics container transform at Start.
 */
using UnityEngine;

public class ParasiteImage : MonoBehaviour
{
    private GraphicsContainer graphicsContainer;

    private void Awake()
    {
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    private void Start()
    {
        // With no graphics container found, the object keeps its parent.
        if (!graphicsContainer)
        {
            return;
        }

        transform.SetParent(graphicsContainer.GetGraphicsContainer());
    }
}
