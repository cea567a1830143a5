/*
 * Projectile whose movement and hit checks are handed to swappable ProjectileMove and
 * ProjectileTargeter objects. Awake installs NoMove and SingleTargeter, so it stays still until
 * Launch. Launch links its team to the owner, adds the effects, installs the move (default: a
 * StraightMove built with 6f) and the targeter, and starts moving. FixedUpdate steps the move.
 * Trigger contact, HitSomething and leaving the camera view all ask the targeter's CheckHit. A
 * true result spawns hit particles and calls Die, which plays the hit sound and destroys the
 * object. TriggerEffects applies every stored effect to a given target, credited to the owner.
 */
using System.Collections.Generic;
using Audio;
using DG.Tweening;
using BRAVETOR.Utilities;
using UnityEngine;

public class DummyProjectile : MonoBehaviour, IProjectileEntity
{
    public Rigidbody2D RigidBody { get; set; }
    public EntityController Entity { get; set; }
    /// <summary>
    /// Set only by the Launch overload that takes an entity.
    /// </summary>
    public EntityController TargetEntity;
    public ProjectileMove move;
    public ProjectileTargeter targeter;
    [Range(0f, 1f)]
    [SerializeField]
    private float hitSFXVolume = 1f;
    [SerializeField]
    private GameObject hitParticles;
    [SerializeField]
    private AudioClip hitSFX;
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private Color mainColor;
    [SerializeField]
    private bool partColorOverride = false;
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    private EntityController projectileOwner;
    private Sequence playingSequence;

    private void Awake()
    {
        Entity = GetComponent<EntityController>();
        RigidBody = GetComponent<Rigidbody2D>();
        // Keeps a renderer assigned in the inspector and falls back to one on this GameObject.
        spriteRenderer = spriteRenderer ? spriteRenderer : GetComponent<SpriteRenderer>();    

        // Default
        move = new NoMove();
        targeter = new SingleTargeter();
    }

    private void FixedUpdate()
    {
        // The move is stepped in FixedUpdate, so it advances once per physics step.
        move.MoveUpdate();
    }

    private void Update()
    {
        // While inside the viewport, nothing is checked. Outside it, CheckHit runs every frame
        // with a null collider, so the targeter decides whether leaving the screen ends the
        // projectile.
        if (HelperExtras.IsInsideCameraViewport(transform.position))
        {
            return;
        }
        if (targeter.CheckHit(null, Entity, this))
        {
            // With no target, the particles take mainColor only when the override is on.
            FeedbackParticles(null);
            Die();
        }
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        if (targeter.CheckHit(other, Entity, this))
        {
            FeedbackParticles(other.GetComponent<EntityController>());
            Die();
        }
    }

    /// <summary>
    /// Stay re-checks a collider that is already overlapping on every physics step, not only on
    /// first contact.
    /// </summary>
    protected void OnTriggerStay2D(Collider2D other)
    {
        if (targeter.CheckHit(other, Entity, this))
        {
            FeedbackParticles(other.GetComponent<EntityController>());
            Die();
        }
    }

    public void Launch(Vector3 target, EntityController owner, List<EffectBase> effects, ProjectileMove newMove = null, ProjectileTargeter newTargeter = null)
    {
        projectileOwner = owner;
        Entity.LinkTeam(owner);
        // Effects accumulate: serialized ones plus every list passed in. Launching twice adds them
        // twice, and a null list makes AddRange throw.
        this.effects.AddRange(effects);

        targeter = newTargeter ?? new SingleTargeter();
        move = newMove ?? new StraightMove(6f);
        move.Move(target, this);
    }

    public void Launch(EntityController target, EntityController owner, List<EffectBase> effects, ProjectileMove newMove = null, ProjectileTargeter newTargeter = null)
    {
        TargetEntity = target;
        // The target's position is read once here, and the move gets that point.
        Launch(target.transform.position, owner, effects, newMove, newTargeter);
    }

    public void TriggerEffects(EntityController target)
    {
        foreach (EffectBase effect in effects)
        {
            effect.Activate(target, projectileOwner, gameObject);
        }
    }

    public void SetSprite(Sprite newSprite)
    {
        spriteRenderer.sprite = newSprite;
    }

    public void SetColor(Color newColor)
    {
        spriteRenderer.color = newColor;
    }

    protected virtual void Die()
    {
        if (hitSFX)
        {
            // Example: a volume of 0.5 with an effect volume of 0.8 plays at 0.4.
            SoundManager.Play(hitSFX, hitSFXVolume * AudioVolumes.EffectVolume, false);
        }
        // Destroying the object runs OnDestroy, which kills any sequence passed to PlaySequence.
        Destroy(gameObject);
    }

    private void FeedbackParticles(EntityController target)
    {
        if (hitParticles)
        {
            GameObject particle = Instantiate(hitParticles, transform.position, Quaternion.identity);
            ParticleSystem system = particle.GetComponent<ParticleSystem>();
            if (system)
            {
                ParticleSystem.MainModule settings = system.main;
                if (partColorOverride)
                {
                    // The override color wins. Without it, the target's GraphicsContainer color is
                    // used. With neither, the particle prefab keeps its own start color.
                    settings.startColor = mainColor;
                }
                else if (target)
                {
                    settings.startColor = target.gameObject.GetComponent<GraphicsContainer>().MainColor;
                }
            }
            particle.SetActive(true);
        }
    }

    public void HitSomething(Collider2D other)
    {
        if (!targeter.CheckHit(other, Entity, this)) return;
        // A null collider skips the particles, but Die still runs if the targeter accepted the
        // hit.
        if (other)
        {
            FeedbackParticles(other.GetComponent<EntityController>());
        }
        Die();
    }

    public void PlaySequence(Sequence sequence)
    {
        // Replaces the stored sequence without stopping the old one, so OnDestroy kills only the
        // latest.
        playingSequence = sequence;
        playingSequence.Play();
    }

    private void OnDestroy()
    {
        playingSequence?.Kill();
    }
}
