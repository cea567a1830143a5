/*
 * Hit logic for a boomerang projectile. A hit on a unit triggers the projectile's effects once per
 * unit and asks the move to turn back. Same-team units are skipped on the way out, but after the
 * first OnReverse they can be hit too. A null collision triggers effects with no target, forces a
 * hard turn if none has happened yet, and returns true only after a 0.2 s grace window, firing
 * FailSkill when it does.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoomerangTargeter : ProjectileTargeter
{
    public BoomerangMove BoomerangMove;
    public BaseSkill FailSkill;
    private bool isReversing;
    /// <summary>
    /// -1 means the boomerang has not turned yet; after a turn it holds the time 0.2 s past the
    /// latest turn.
    /// </summary>
    private float firstWallDelay = -1f;

    private List<EntityController> alreadyTargeted = new ();

    public BoomerangTargeter(BoomerangMove boomerangMove, BaseSkill failSkill)
    {
        this.FailSkill = failSkill;
        this.BoomerangMove = boomerangMove;
        // Subscribing here lets every turn of the move, soft or hard, reset the grace window and
        // allow same-team hits.
        this.BoomerangMove.OnReverse += Reverse;
    }

    private void Reverse()
    {
        firstWallDelay = Time.time + .2f;
        isReversing = true;
    }

    public override bool CheckHit(Collider2D collision, EntityController owner, IProjectileEntity projectile)
    {
        if (!collision)
        {
            projectile.TriggerEffects(null);
            
            // Trace: the hard reverse raises OnReverse, which sets firstWallDelay to now + 0.2, so
            // the check below returns false on this same call.
            if (firstWallDelay == -1f)
                this.BoomerangMove.Reverse(hard: true);

            if (firstWallDelay > Time.time)
                return false;
            
            if (FailSkill)
                FailSkill.TrySkill(out _);

            return true;
        }

        var entityController = collision.GetComponent<EntityController>();

        if (
            !entityController 
            || entityController.Type != EntityType.Unit
            || alreadyTargeted.Contains(entityController)
            || (isReversing ? false : entityController.Team == projectile.Entity.Team)
        )
            return false;

        // A unit is recorded once and cannot be hit again, including on the return leg.
        alreadyTargeted.Add(entityController);

        projectile.TriggerEffects(entityController);
        BoomerangMove.Reverse();

        return false;
    }
}
