using UnityEngine;
/// <summary>
/// On Start, calls TransformShiv on the linked item only when the referenced controller's
/// "GlassShiv" value is above zero.
/// </summary>
public class GlassShivSaveCheck : MonoBehaviour
{
    [SerializeField]
    private AttributeController itemAtt;
    [SerializeField]
    private ItemMetaTransformEndCombat glassShiv;

    private void Start()
    {
        if (itemAtt.GetAttribute("GlassShiv").Value <= 0)
            return;
        glassShiv.TransformShiv();
    }
}
