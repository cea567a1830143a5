/*
 * Runs a projectile built from pluggable parts. A mover (StraightMove at 6 by default) flies it
 * after Launch and is advanced in FixedUpdate. A targeter (SingleTargeter by default) judges every
 * trigger contact and every frame spent off screen. When the targeter accepts, OnProjectileHit
 * fires and the projectile destroys itself, which also kills any DOTween sequence playing on it.
 * TriggerEffects loads and runs the configured effects against a target on behalf of the entity's
 * owner.
 */
using BRAVETOR.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmartProjectile : MonoBehaviour, IInjectorReceiver, IProjectileEntity
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    public EntityController Entity { get; set; }
    private AttributeController attributeController;
    private ProjectileTargeter targeter = new SingleTargeter();
    private ProjectileMove mover = new StraightMove(6f);

    public Action<SmartProjectile> OnProjectileHit;
    public Action OnHitWall;

    public Rigidbody2D RigidBody { get; set; }
    /// <summary>
    /// OutOfCameraSmartProjectileSetter can change this in Awake, before Start reads it.
    /// </summary>
    public float BufferOutOfCamera { get; set; } = 0.5f;


    public void ChangeMovement (ProjectileMoveInjector projectileMove)
    {
        // Replacing the mover after launch drops the old mover's state.
        this.mover = projectileMove.GetMove();
    }


    public void ChangeTargeter (ProjectileTargeterInjector projectileTargeter)
    {
        this.targeter = projectileTargeter.GetTargeter();
    }

    public void ChangeTargeter (ProjectileTargeter projectileTargeter)
    {
        this.targeter = projectileTargeter;
    }

    public ProjectileMove GetMovement ()
    {
        return mover;
    }

    public ProjectileTargeter GetTargeter ()
    {
        return targeter;
    }

    private void Awake ()
    {
        Entity = GetComponent<EntityController>();
        attributeController = GetComponent<AttributeController>();
        RigidBody = GetComponent<Rigidbody2D>();
    }

    private IEnumerator Start ()
    {
        if (!HelperExtras.IsInsideCameraViewport(transform.position))
        {
            // A projectile spawned off screen gets this grace time to enter the view before being
            // off screen counts as hitting a wall.
            yield return new WaitForSeconds(BufferOutOfCamera);
        }

        StartCoroutine(WallCheckRoutine());
    }

    private IEnumerator WallCheckRoutine ()
    {
        while (true)
        {
            yield return null;
            if (!HelperExtras.IsInsideCameraViewport(transform.position))
            {
                HitSomething(null);
                // OnHitWall fires whether or not the targeter accepted the null hit, and repeats
                // each frame while the projectile is off screen and alive.
                OnHitWall?.Invoke();
            }
        }
    }

    public void Launch (Vector3 target)
    {
        mover.Move(target, this);
    }

    private void FixedUpdate ()
    {
        mover.MoveUpdate();
    }

    protected void OnTriggerEnter2D (Collider2D other)
    {
        HitSomething(other);
    }

    protected void OnTriggerStay2D (Collider2D other)
    {
        HitSomething(other);
    }

    public void HitSomething (Collider2D other)
    {
        if (!targeter.CheckHit(other, Entity, this))
        {
            return;
        }

        OnProjectileHit?.Invoke(this);
        Destroy(gameObject);
    }

    public void TriggerEffects (EntityController target)
    {
        foreach (EffectBase effect in effects)
        {
            // Attributes are reloaded right before each effect runs.
            effect.LoadAttributes(attributeController);
            effect.Activate(target, Entity.GetOwner(), gameObject);
        }
    }

    #region VISUALS


    private DG.Tweening.Sequence playingSequence;

    public void PlaySequence (DG.Tweening.Sequence sequence)
    {
        this.playingSequence = sequence;
        this.playingSequence.Play();
    }

    #endregion

    private void OnDestroy ()
    {
        playingSequence?.Kill(false);
    }
}
