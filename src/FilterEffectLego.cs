/*
 * Runs its child effects only when the presence tests on the target and the owner pass, and each
 * test can be inverted.
 */
using System.Collections.Generic;
using UnityEngine;

public class FilterEffectLego : EffectBase
{
    [SerializeField] private bool requireTarget = true;
    [SerializeField] private bool reverseTarget = false;
    [SerializeField] private bool requireOwner = false;
    [SerializeField] private bool reverseOwner = false;
    [SerializeField] private List<EffectBase> effects = new();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Blocks when "required and missing" differs from reverseTarget. By default a missing
        // target blocks. With both flags set, the effects run only when the target is missing.
        // With requireTarget off and reverseTarget on, nothing ever runs.
        if ((requireTarget && !target) != reverseTarget) return;
        if ((requireOwner && !owner) != reverseOwner) return;
        effects.ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        effects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
