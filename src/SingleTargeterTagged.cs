/*
 * Applies the same hero and team rules as SingleTargeter and adds a tag filter, which the opposite
 * flag inverts. It has no used flag, so it can report a hit on any number of collisions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single target hit projectile that only hits targets of a given tag. Effectively a SingleTargeter with a tag check built-in.
/// </summary>
public class SingleTargeterTagged : ProjectileTargeter
{
    protected readonly TargetType TargetType;
    List<string> tags = new List<string>();
    bool opposite = false;

    public SingleTargeterTagged(
        TargetType targetType,
        List<string> tags,
        bool opposite = false)
    {
        TargetType = targetType;
        this.tags = tags;
        this.opposite = opposite;
    }

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        if (!collision)
        {
            projectile.TriggerEffects(null);
            return true;
        }

        EntityController entityController = collision.GetComponent<EntityController>();
        // The owner is always excluded here, since there is no self-target option.
        if (!entityController || entityController == owner || entityController.Type != BehaviorType.Hero)
        {
            return false;
        }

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

        // The loop stops at the first listed tag the entity has, so i equals tags.Count only when
        // none matched.
        int i = 0;
        for (; i < tags.Count; i++)
        {
            string tag = tags[i];
            if (entityController.IsOfTag(tag))
            {
                break;
            }
        }

        // Parsed as (i == tags.Count) != opposite. Normally an entity with no listed tag is
        // rejected; with opposite, an entity with any listed tag is rejected. An empty list
        // rejects every entity unless opposite is set.
        if (i == tags.Count != opposite)
        {
            return false;
        }

        projectile.TriggerEffects(entityController);

        return true;
    }
}
