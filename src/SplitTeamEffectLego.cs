/*
 * Splits activations by team: targets on the owner's team get alliedEffects, and all others get
 * enemyEffects. With no owner, the team saved from the entity beside the AttributeController at
 * the last LoadAttributes is compared instead. Attribute loading is passed on to both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplitTeamEffectLego : EffectBase
{
    [SerializeField]
    private List<EffectBase> alliedEffects;

    [SerializeField]
    private List<EffectBase> enemyEffects;

    /// <summary>
    /// Stays -1 until LoadAttributes finds an entity. With no owner and no saved team, only a
    /// target whose team is -1 counts as allied.
    /// </summary>
    private int savedTeam = -1;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;
        
        if ((owner ? target.Team == owner.Team : target.Team == savedTeam))
        {
            foreach (var effect in alliedEffects)
            {
                effect.Activate(target, owner, activator);
            }
        }
        else
        {
            foreach (var effect in enemyEffects)
            {
                effect.Activate(target, owner, activator);
            }
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        var entity = attributeController.GetComponent<EntityController>();

        if (entity)
            savedTeam = entity.Team;

        foreach (var effect in alliedEffects)
        {
            effect.LoadAttributes(attributeController);
        }

        foreach (var effect in enemyEffects)
        {
            effect.LoadAttributes(attributeController);
        }
    }
}
