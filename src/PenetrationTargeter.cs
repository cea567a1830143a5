/*
 * Defines a projectile targeter that passes through units, applying the projectile's effects to
 * each new valid unit until its target count runs out. The ScriptableObject injector builds a
 * fresh targeter on each GetTargeter call, so the hit list and remaining count belong to that
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Targeter", menuName = "Projectiles/Penetration Targeter Injector", order = 2)]
public class PenetrationTargeterInjector : ProjectileTargeterInjector
{
    [SerializeField]
    private TargetType targetType;

    [SerializeField]
    private int numTargets = -1;

    public override ProjectileTargeter GetTargeter()
    {
        return new PenetrationTargeter()
        {
            NumTargets = numTargets,
            TargetType = targetType
        };
    }
}

public class PenetrationTargeter : ProjectileTargeter
{
    public TargetType TargetType;

    public int NumTargets = -1;

    List<EntityController> alreadyTargeted = new List<EntityController>();

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        // A null collider still fires the effects, with no target, and returns true.
        if (!collision)
        {
            projectile.TriggerEffects(null);
            return true;
        }

        var target = collision.GetComponent<EntityController>();

        // Is not a valid entity!
        if (!target || target == owner || target.Type != EntityType.Unit || alreadyTargeted.Contains(target))
            return false;

        // A unit is recorded before the team check, so a unit of the wrong team is also skipped on
        // later contacts.
        alreadyTargeted.Add(target);

        bool correctTarget = this.TargetType switch
        {
            global::TargetType.Enemy => target.Team != projectile.Entity.Team,
            global::TargetType.Ally => target.Team == projectile.Entity.Team,
            _ => true
        };

        if (!correctTarget) return false;

        projectile.TriggerEffects(target);

        // A negative count means no limit and never returns true. With NumTargets 2, the first
        // valid hit leaves 1 and returns false, and the second leaves 0 and returns true.
        if (NumTargets < 0)
            return false;

        NumTargets--;
        return NumTargets == 0;
    }
}
