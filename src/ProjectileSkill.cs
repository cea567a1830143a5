/*
 * Fires a DummyProjectile at the closest unit that TargetSelectionHelper finds within Range for
 * the owner's team. The projectile carries this skill's effect list plus optional movement and
 * targeting strategies. Injector components supply those strategies by registering through the
 * IInjectorReceiver methods, and extra effects arrive through ReceiveEffect. In Start, the level
 * shortens the cooldown and selects a projectile sprite. TrySkill reports the attribute-scaled
 * cooldown even when it finds no target.
 */
using System.Collections.Generic;
using UnityEngine;
using Audio;

public class ProjectileSkill : BaseSkill, IInjectorReceiver, IEffect
{
    [SerializeField] protected float Cooldown = 1f;
    [SerializeField] protected DummyProjectile DummyProjectilePrefab;
    [SerializeField] protected List<EffectBase> ProjectileEffects;
    [SerializeField] protected Sprite[] ProjectileSprites;
    [SerializeField] protected float CooldownReductionPerLevel, Range;
    [SerializeField] protected AudioClip SoundFX;
    [Range(0, 1)] [SerializeField] protected float SoundFXVolume = 1;

    protected AttributeController AttributeController;
    protected EntityController Entity;
    protected GraphicsContainer GraphicsContainer;
    
    /// <summary>
    /// Its Flat value is copied from Cooldown once in Start, after the level reduction. A later
    /// SetLevel call changes Cooldown but not this attribute.
    /// </summary>
    protected readonly AttributeValue CooldownAttribute = new AttributeValue();
    
    protected Sprite ProjectileSpriteReplacement;

    protected ProjectileMoveInjector Move;
    protected ProjectileTargeterInjector Targeter;

    public void ReceiveEffect(EffectBase newEffect)
    {
        // An effect received here is passed to every projectile launched afterwards.
        ProjectileEffects.Add(newEffect);
    }
    public void ChangeMovement(ProjectileMoveInjector injector)
    {
        // Whichever injector registers last is the one used.
        Move = injector;
    }
    public void ChangeTargeter(ProjectileTargeterInjector injector)
    {
        Targeter = injector;
    }
    protected virtual void Awake()
    {
        Entity = gameObject.GetComponentPlugged<EntityController>();
        GraphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        AttributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    protected override void Start()
    {
        base.Start();
        if (AttributeController)
        {
            // The level is applied before the cooldown is copied into the attribute, so the
            // reduction is included.
            SetLevel(AttributeController.GetLevel());
        }

        CooldownAttribute.Flat = Cooldown;
    }
    public void SetLevel(int level)
    {
        if (level < 0)
        {
            return;
        }

        // For example, Cooldown 1, a reduction of 0.1 and level 3 give 0.7. No lower bound is
        // applied here.
        Cooldown -= level * CooldownReductionPerLevel;
        if (ProjectileSprites.Length == 0)
        {
            return;
        }
        // The level selects the sprite index, capped at the last sprite: with three sprites, level
        // 5 uses index 2.
        ProjectileSpriteReplacement = ProjectileSprites[Mathf.Min(level, ProjectileSprites.Length - 1)];

    }

    public override bool TrySkill(out float cooldown)
    {
        // The cooldown is set before the target check, so a failed attempt still returns it.
        cooldown = AttributeController.CalculateCooldown(CooldownAttribute);

        if (!TargetSelectionHelper.GetClosestUnitInRadius(transform.position, Range, out EntityController target, Entity.Team))
        {
            return false;
        }

        var projectileObj = Instantiate(DummyProjectilePrefab, transform.position, Quaternion.identity);
        projectileObj.gameObject.SetActive(true);

        if (SoundFX)
        {
            SoundManager.Play(SoundFX, SoundFXVolume * AudioVolumes.EffectVolume);
        }

        if (ProjectileSpriteReplacement)
        {
            projectileObj.SetSprite(ProjectileSpriteReplacement);
        }

        // Effects read the caster's attributes just before launch, so they use the current stats.
        LoadAttributes();

        // Move and Targeter may be absent, in which case null is passed for that strategy.
        projectileObj.Launch(target, 
        Entity, 
        ProjectileEffects, 
        Move?.GetMove(), 
        Targeter?.GetTargeter());

        projectileObj.GetComponent<EntityController>().LinkTeam(Entity);

        GraphicsContainer.LookAt(target.transform);
        GraphicsContainer.AttackAnimation();

        OnSkillActivated?.Invoke();

        return true;
    }

    protected void LoadAttributes()
    {
        foreach (var item in ProjectileEffects)
        {
            item.LoadAttributes(AttributeController);
        }
    }
}
