/*
 * Supplies BoomerangMove instances configured from inspector values. Awake reads the owner of the
 * EntityController plugged to this object and only then runs the base Awake. GetMove passes that
 * owner into each new move as the entity the return path bends toward.
 */
using UnityEngine;

public class BoomerangMoveInjector : ProjectileMoveInjector
{
    [SerializeField]
    private float speed = 6f;

    [SerializeField]
    private float speedReturnFactor = .5f;

    [SerializeField]
    private float maxDuration;

    [SerializeField]
    private float reverseDelay = .3f;

    private EntityController boomerangOwner;

    protected override void Awake()
    {
        var entity = gameObject.GetComponentPlugged<EntityController>();
        boomerangOwner = entity.GetOwner();
        
        // The owner is set before base.Awake, so a move built during it already has
        // boomerangOwner.
        base.Awake();
    }

    private void Start()
    {
        var projectile = gameObject.GetComponent<SmartProjectile>();
    }

    public override ProjectileMove GetMove()
    {
        // Each call returns a new move, so per-flight state such as reversing is not shared
        // between projectiles.
        return new BoomerangMove()
        {
            speed = this.speed,
            speedReturnFactor = this.speedReturnFactor,
            maxDuration = this.maxDuration,
            reverseDelay = this.reverseDelay,
            
            boomerangOwner = this.boomerangOwner
        };
    }
}
