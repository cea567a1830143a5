/*
 * Single-use projectile targeter. It hits only a hero other than the owner whose team fits
 * TargetType and who lacks the buff named by IgnoreBuffId.
 */
using UnityEngine;

public class IgnoreBuffTargeter : ProjectileTargeter
{
    public string IgnoreBuffId;
    public TargetType TargetType;
    /// <summary>
    /// Set after the first trigger; every later check returns false.
    /// </summary>
    private bool used;

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        if (used)
        {
            return false;
        }
        else if (!collision)
        {
            // A null collider still fires the effects with no target and uses up the single hit.
            projectile.TriggerEffects(null);
            used = true;
            return true;
        }

        var targetEnemy = collision.GetComponent<EntityController>();

        // Colliders without an EntityController, the owner and non-heroes are ignored. The next
        // branch filters by team, and any TargetType other than Enemy or Ally passes it.
        if (!targetEnemy || targetEnemy == owner || targetEnemy.Type != BehaviorType.Hero)
        {
            return false;
        }
        else if ((TargetType == TargetType.Enemy && targetEnemy.Team == projectile.Entity.Team) || (TargetType == TargetType.Ally && targetEnemy.Team != projectile.Entity.Team))
        {
            return false;
        }
        else if (!collision.TryGetComponent<BuffController>(out var buffControl))
        {
            // Heroes with no BuffController are skipped, since the ignore buff can't be checked.
            return false;
        }
        else if (buffControl.TryGetBuff(IgnoreBuffId, out var _))
        {
            return false;
        }

        projectile.TriggerEffects(targetEnemy);
        used = true;
        return true;
    }
}
