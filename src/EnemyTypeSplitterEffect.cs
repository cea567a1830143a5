/*
 * Sends an activation to one effect list chosen by the target's tag. Tags are checked in the order
 * boss, hero, then nana or pet, and every other target goes to effectsElse. After that,
 * effectsSelf runs for any non-null target, with the owner as both target and owner.
 * LoadAttributes passes the same attribute controller to every effect in all five lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyTypeSplitterEffect : EffectBase
{
    [SerializeField]
    List<EffectBase> effectsBoss = new List<EffectBase>();
    [SerializeField]
    List<EffectBase> effectsHero = new List<EffectBase>();
    [SerializeField]
    List<EffectBase> effectsNana = new List<EffectBase>();
    [SerializeField]
    List<EffectBase> effectsElse = new List<EffectBase>();
    [SerializeField]
    List<EffectBase> effectsSelf = new List<EffectBase>();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

        // The order of checks matters: a target tagged both boss and hero gets only the boss
        // effects.
        if (target.IsOfTag("boss"))
            effectsBoss.ForEach(x => x.Activate(target, owner, activator));
        else if(target.IsOfTag("hero"))
            effectsHero.ForEach(x => x.Activate(target, owner, activator));
        else if(target.IsOfTag("nana") || target.IsOfTag("pet"))
            effectsNana.ForEach(x => x.Activate(target, owner, activator));
        else
            effectsElse.ForEach(x => x.Activate(target, owner, activator));
        // Self effects run after the tag branch, even when the chosen tag list is empty.
        effectsSelf.ForEach(x => x.Activate(owner, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        effectsBoss.ForEach(x => x.LoadAttributes(attributeController));
        effectsHero.ForEach(x => x.LoadAttributes(attributeController));
        effectsNana.ForEach(x => x.LoadAttributes(attributeController));
        effectsElse.ForEach(x => x.LoadAttributes(attributeController));
        effectsSelf.ForEach(x => x.LoadAttributes(attributeController));
    }
}
