/*
 * Turns on the YokaiMaskController plugged to the target for duration seconds, and does nothing
 * without a target or controller.
 */
using UnityEngine;

public class YokaiTempMaskEffect : EffectBase
{
    [SerializeField]
    private float duration = 12f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

        var target_ = target.gameObject.GetComponentPlugged<YokaiMaskController>();
        
        if (!target_)
            return;

        target_.TurnOnMask(duration);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
