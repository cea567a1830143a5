/*
 * Routes an activation to one of two effect lists depending on the target's tags. When the target
 * has any listed tag and invertConditional is off, or has none and it is on, effectsFalse runs.
 * Otherwise effects runs. For example, with tags {"Boss"} and no inversion, a Boss target gets
 * effectsFalse. With an empty tag list, effects runs unless the condition is inverted.
 */
using System.Collections.Generic;
using UnityEngine;

public class IgnoreTagEffect : EffectBase
{
    [SerializeField] bool invertConditional;
    [SerializeField] List<string> tags = new List<string>();
    [SerializeField] List<EffectBase> effects = new List<EffectBase>();
    [SerializeField] List<EffectBase> effectsFalse = new List<EffectBase>();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }
        if (Comparer(target))
        {
            effectsFalse.ForEach(effect => effect.Activate(target, owner, activator));
            return;
        }
        effects.ForEach(effect => effect.Activate(target, owner, activator));
    }

    bool Comparer(EntityController target)
    {
        bool hasTag = tags.Exists(tag => target.Tags.Contains(tag));
        return hasTag != invertConditional;
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        effects.ForEach(effect => effect.LoadAttributes(attributeController));
        effectsFalse.ForEach(effect => effect.LoadAttributes(attributeController));
    }
}
