/*
 * Applies a list of effects to every unit in a radius around the activator, or around the target
 * when createOnTarget is set. The primary target is moved to the front of the list or left out,
 * depending on ignoreTarget. team comes from LoadAttributes and is refreshed from the owner on
 * each call, with -1 meaning all teams.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class AoEEffect : EffectBase
{
    [SerializeField] private float radius = 2;
    [SerializeField] private TargetType targetType;
    
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();
    [SerializeField] private bool createOnTarget;
    [SerializeField] private bool ignoreTarget;
    [SerializeField] private bool isGlobal;

    private int team;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // At least one of target and activator is needed. If no origin or no units are found,
        // GetTargets returns a single null, so each effect still runs once with a null entity.
        if (!target && !activator) return;

        foreach (var entity in GetTargets(target, owner, activator))
        {
            foreach (var e in effects)
            {
                e.Activate(entity,owner, activator);
            }
        }
    }
    
    public List<EntityController> GetTargets(EntityController target, EntityController owner, GameObject activator = null)
    {
        
        GameObject _g = activator;
        if (createOnTarget)
        {
            _g = target?.gameObject;
        }
        if (!_g)
        {
            return new List<EntityController> {null};
        }
        
        if (owner)
        {
            // Without an owner, the team set by LoadAttributes or by an earlier call is reused.
            team = targetType == TargetType.All? -1 : owner.Team; 
        }

        bool allies = targetType == TargetType.Ally;
        if (!TargetSelectionHelper.GetAllUnitsInRadius(_g.transform.position, radius, out var targets, team, allies, isGlobal))
        {
            return new List<EntityController>{ null };
        }

        if (target)
        {
            // The target is removed first, so it appears at most once and is then optionally put
            // back at index 0.
            targets.Remove(target);
            if (!ignoreTarget)
            {
                // With targetType All, the target is always included. Otherwise it is included
                // when "same team" matches "targets allies"; for example, targeting enemies with
                // team 1 accepts a team-2 target, because false equals false.
                if ((targetType == TargetType.All) || ((target.Team == team) == (targetType == TargetType.Ally)))
                {
                    targets.Insert(0, target);
                }
            }
        }

        return targets;
    }
    
    /// <summary>
    /// Sets the default team from this entity and passes the attributes on to every child effect.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
        EntityController entityController = attributeController.GetComponent<EntityController>();
        team = targetType == TargetType.All? -1 : entityController.Team; 
        
        foreach (var e in effects)
        {   
            e.LoadAttributes(attributeController);    
        }
    }
}
