/*
 * Ignores the target and owner and destroys the activator GameObject when one is passed in.
 */
using UnityEngine;

public class ActivatorDestroyEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (activator)
            Destroy(activator);
    }

    public override void LoadAttributes(AttributeController attributeController) { }

}
