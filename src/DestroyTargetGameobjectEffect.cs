/*
 * Destroys the target's whole GameObject, and does nothing when no target is given.
 */
using UnityEngine;

public class DestroyTargetGameobjectEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (target)
            Destroy(target.gameObject);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
