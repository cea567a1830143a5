/*
 * Plays the quiver animation of the target's GraphicsContainer, does nothing when the target or
 * container is missing, and ignores attributes.
 */
using Sirenix.OdinInspector;
using UnityEngine;


public class QuiverEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }
        GraphicsContainer graphicsContainer = target.GetComponent<GraphicsContainer>();
        if (!graphicsContainer)
        {
            return;
        }

        graphicsContainer.QuiverAnimation();
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
