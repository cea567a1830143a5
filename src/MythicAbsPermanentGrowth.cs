/*
 * An effect that multiplies the target's GraphicsContainer.OriginalSize by factor, so repeated
 * activations compound. For example, a factor of 1.1 applied twice gives 1.21. Targets without
 * that component are ignored.
 */
using UnityEngine;

public class MythicAbsPermanentGrowth : EffectBase
{
    [SerializeField] private float factor = 1;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !target.TryGetComponent(out GraphicsContainer graphicsContainer)) return;

        graphicsContainer.OriginalSize *= factor;
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
