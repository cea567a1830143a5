/*
 * Builds a BoomerangTargeter around the BoomerangMove of the SmartProjectile plugged to this
 * object, plus the serialized fail skill.
 */
using UnityEngine;

public class BoomerangTargeterInjector : ProjectileTargeterInjector
{
    [SerializeField]
    private BaseSkill failSkill;

    private BoomerangMove boomerangMove;

    protected override void Awake()
    {
        var projectile = gameObject.GetComponentPlugged<SmartProjectile>();
        // If the projectile's movement is not a BoomerangMove, the cast gives null.
        this.boomerangMove = projectile.GetMovement() as BoomerangMove;

        base.Awake();
    }

    public override ProjectileTargeter GetTargeter()
    {
        return new BoomerangTargeter(boomerangMove, failSkill);
    }
}
