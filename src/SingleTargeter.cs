/*
 * Hits at most one hero per instance. The first qualifying collision, or a null collision,
 * triggers the projectile's effects and marks the targeter used, after which every check returns
 * false.
 */
using UnityEngine;

/// <summary>
/// A single target hit projectile.
/// </summary>
public class SingleTargeter : ProjectileTargeter
{
    public TargetType TargetType;
    bool used = false;
    protected bool canSelfTarget = false;

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        if (used == true)
        {
            return false;
        }

        // A null collision still fires the effects with no target and uses up the targeter.
        if (!collision)
        {
            projectile.TriggerEffects(null);
            used = true;
            return true;
        }

        EntityController entityController = collision.GetComponent<EntityController>();
        // Non-entities, the owner (unless canSelfTarget is set) and non-hero entities are ignored
        // without using up the targeter.
        if (!entityController || entityController == owner && !canSelfTarget || entityController.Type != BehaviorType.Hero)
        {
            return false;
        }

        // Teams are compared with the projectile's entity, not the owner argument. Unlisted target
        // types accept everyone.
        bool result = TargetType switch
        {
            TargetType.Any => true,
            TargetType.Enemy => entityController.Team != projectile.Entity.Team,
            TargetType.Ally => entityController.Team == projectile.Entity.Team,
            _ => true,
        };

        if (!result)
        {
            return false;
        }

        projectile.TriggerEffects(entityController);

        used = true;
        return true;
    }
}
