/*
 * Branches on the target's tags. If the target has any listed tag ("boss" by default) the main
 * effects run, otherwise the fail effects run, each with the original arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnTagEffect : EffectBase
{
    [SerializeField]
    private List<string> tags = new List<string> { "boss" };
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    [SerializeField]
    private List<EffectBase> effectsFail = new List<EffectBase>();

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        // A null target runs neither list.
        if (!target)
        {
            return;
        }

        bool hasTag = false;
        foreach (string tag in tags)
        {
            if (target.IsOfTag(tag))
            {
                hasTag = true;
                break;
            }
        }

        // An empty tag list always picks the fail effects.
        List<EffectBase> listEffects = hasTag ? effects : effectsFail;
        foreach (EffectBase effect in listEffects)
        {
            effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
        // Both lists are loaded because the branch is only chosen at activation.
        foreach (EffectBase effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }

        foreach (EffectBase effect in effectsFail)
        {
            effect.LoadAttributes(attributeController);
        }
    }
}
