/*
 * Lets a projectile explode when it hits a suitable unit, or when CheckHit gets no collider, and
 * applies its effects to every unit that a radius query around the projectile returns. CheckHit
 * filters the collider by owner, entity type and team, and Detonate runs the area query and passes
 * each result to the projectile's TriggerEffects.
 */
using System.Collections.Generic;
using UnityEngine;

public class AoETargeter : ProjectileTargeter
{
    private readonly TargetType targetType;
    private readonly float radius;

    public AoETargeter(TargetType targetType, float radius)
    {
        this.targetType = targetType;
        this.radius = radius;
    }

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        // With no collider the projectile still detonates where it is and reports a hit.
        if (!collision)
        {
            Detonate(owner, projectile);
            return true;
        }

        var entity = collision.GetComponent<EntityController>();
        if (!entity || entity == owner || entity.Type != EntityType.Unit)
        {
            return false;
        }

        // Enemy and Ally compare teams with the owner, and All or any other value accepts every
        // unit.
        var valid = targetType switch
        {
            TargetType.Enemy => entity.Team != owner.Team,
            TargetType.Ally => entity.Team == owner.Team,

            _ =>
                true
        };

        if (!valid) return false;

        Detonate(owner, projectile);
        return true;
    }

    private void Detonate(EntityController owner, IProjectileEntity projectile)
    {
        // All passes a team of -1, and every other type passes the owner's team with the ally
        // flag. If the query returns false, no effect is triggered.
        var team = targetType == TargetType.All ? -1 : owner.Team;
        var ally = targetType == TargetType.Ally;
        if (!TargetSelectionHelper.GetAllUnitsInRadius(((Component)projectile).transform.position, radius, out List<EntityController> targets, team, ally))
        {
            return;
        }

        foreach (var target in targets)
        {
            projectile.TriggerEffects(target);
        }
    }
}
