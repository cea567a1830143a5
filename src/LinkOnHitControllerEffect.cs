/*
 * Does nothing unless both target and owner exist and both carry an OnHitController. In that case
 * it passes the owner's controller to the target's CopyEffects.
 */
using UnityEngine;

public class LinkOnHitControllerEffect : EffectBase
{
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
        {
            return;
        }
        OnHitController targetRef = target.GetComponent<OnHitController>();
        OnHitController ownerRef = owner.GetComponent<OnHitController>();
        if (targetRef && ownerRef)
        {
            targetRef.CopyEffects(ownerRef);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
