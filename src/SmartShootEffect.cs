/*
 * Spawns and launches a copy of the referenced projectile. Before launch, the copy joins the
 * shooter's team and takes the shooter's attribute, on-hit and damage controllers as owners, so
 * its hits draw on the shooter's on-hit effects. Listeners of OnProjectileFire then get the new
 * projectile.
 */
using System;
using UnityEngine;

public class SmartShootEffect : EffectBase
{
    [SerializeField]
    private SmartProjectile smartProjectileRef;

    public Action<SmartProjectile> OnProjectileFire;

    private EntityController entityController;
    private AttributeController attributeController;
    private OnHitController onHitController;
    private OnDamageController onDamageController;

    private void Awake ()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        onHitController = gameObject.GetComponentPlugged<OnHitController>();
        onDamageController = gameObject.GetComponentPlugged<OnDamageController>();
    }

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        // The target's position is the world point the mover aims at.
        FireProjectile(target.transform.position);
    }

    public void ActivateDirect (Vector3 direction)
    {
        FireProjectile(direction);
    }

    public void ActivateDirect (Vector3 initialPosition, Vector3 direction)
    {
        FireProjectile(initialPosition, direction);
    }

    protected virtual void FireProjectile (Vector3 firePos)
    {
        // This form fires from the shooter's own position.
        FireProjectile(transform.position, firePos);
    }

    protected virtual void FireProjectile (Vector3 initialPosition, Vector3 direction)
    {
        SmartProjectile arrowProjectile = Instantiate(smartProjectileRef, initialPosition, Quaternion.identity, null);
        arrowProjectile.GetComponent<EntityController>().LinkTeam(entityController);
        arrowProjectile.GetComponent<AttributeController>().SetNewOwner(attributeController);
        // With setOwner true, the projectile's GetEffects reads the shooter's live list.
        arrowProjectile.GetComponent<OnHitController>().CopyEffects(onHitController, true);
        arrowProjectile.GetComponent<OnDamageController>()?.SetNewOwner(onDamageController);

        // Launch follows activation because the projectile's Awake, which finds the rigidbody the
        // movers use, has run by then.
        arrowProjectile.gameObject.SetActive(true);
        arrowProjectile.Launch(direction);

        OnProjectileFire?.Invoke(arrowProjectile);
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
    }
}
