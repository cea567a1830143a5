/*
 * Forwards Activate and LoadAttributes to one of two effect lists: the duel list in duel mode, the
 * normal list otherwise. This lets one effect slot behave differently per game mode. The mode is
 * checked on each call, so attributes load only into the list that is active at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuelEffectSplitter : EffectBase
{
    [SerializeField] private List<EffectBase> normalEffects = new List<EffectBase>();
    [SerializeField] private List<EffectBase> duelEffects = new List<EffectBase>();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if(DuelProgressManager.IsGameModeDuel)
            duelEffects.ForEach(x => x.Activate(target, owner, activator));
        else
            normalEffects.ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        if (DuelProgressManager.IsGameModeDuel)
            duelEffects.ForEach(x => x.LoadAttributes(attributeController));
        else
            normalEffects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
