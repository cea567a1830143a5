/*
 * Runs one of two effect lists on the target: the allied list when the target is on the same team
 * as the owner, and the enemy list otherwise. LoadAttributes passes the attribute controller on to
 * every effect in both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamSplitEffect : EffectBase
{
    [SerializeField]
    private List<EffectBase> alliedEffects;

    [SerializeField]
    private List<EffectBase> enemyEffects;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        // Without an owner, the team comes from the activator's EntityController; with neither,
        // nothing runs. A target that is the owner counts as allied.
        int ownerTeam;
        if (owner)
        {
            ownerTeam = owner.Team;
        }
        else
        {
            if (activator && activator.TryGetComponent(out EntityController entity))
            {
                ownerTeam = entity.Team;
            }
            else
            {
                return;
            }
        }

        List<EffectBase> selectedList = target.Team == ownerTeam ? alliedEffects : enemyEffects;

        selectedList.ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        alliedEffects.ForEach(x => x.LoadAttributes(attributeController));
        enemyEffects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
