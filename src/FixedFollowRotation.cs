using UnityEngine;
/// <summary>
/// Each LateUpdate, after other updates have set the looking side, this object is turned 180° about
/// Y when that side is negative and reset to zero rotation otherwise.
/// </summary>
public class FixedFollowRotation : MonoBehaviour
{
    private GraphicsContainer graphicsContainer;
    private void Awake()
    {
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }
    private void LateUpdate()
    {
        bool lookingLeft = graphicsContainer.GetLookingSide() < 0;
        transform.eulerAngles = lookingLeft ? new Vector3(0, 180, 0) : Vector3.zero;
    }
}
