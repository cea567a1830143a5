/*
 * Hits the closest unit within range with damage built from a level-scaled base plus the entity's
 * dmg attribute. It then spawns an optional effect aimed at the target, plays a sound and
 * activates each hit effect. Start fixes the damage from the entity's level once, while the
 * cooldown is recomputed on every try.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
public class MeleeSkill : BaseSkill
{
    [SerializeField] private float cooldown = 2;
    [SerializeField] private float damage = 1;
    [SerializeField] private float damagePerLevel = 1;
    [SerializeField] private float range = 1.5f;
    [SerializeField]
    private GameObject meleeFX;
    [SerializeField]
    private AudioClip meleeSFX;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under either older field name when this list is
    /// loaded.
    /// </summary>
    [SerializeField, FormerlySerializedAs("OnHitEffects"), FormerlySerializedAs("onHitEffects")] protected List<EffectBase> HitEffects;

    private readonly AttributeValue cooldownAttribute = new AttributeValue();
    private readonly AttributeValue damageAttribute = new AttributeValue();

    private AttributeController attributeController;
    private EntityController entity;
    private GraphicsContainer graphicsContainer;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    protected override void Start()
    {
        base.Start();
        // Level is read only here, since SetLevel is private and called nowhere else, so later
        // level changes do not update damage.
        SetLevel(attributeController.GetLevel());
        cooldownAttribute.Flat = cooldown;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = attributeController.CalculateCooldown(cooldownAttribute);

        // The cooldown is already set when no target is found and false is returned.
        if (!TargetSelectionHelper.GetClosestUnitInRadius(transform.position, range, out EntityController targetController, entity.Team, false)) return false;

        AttributeValue dmgAttribute = attributeController.GetAttribute("dmg");

        // Final damage is the level-based damage attribute added to the dmg attribute, read
        // through Value.
        DamagePayload melee = new((damageAttribute + dmgAttribute).Value, entity);
        targetController.GetComponent<Health>().TakeDamage(melee);

        graphicsContainer.LookAt(targetController.transform, 2);
        if (meleeFX)
        {
            GameObject meleeFXProjectile = Instantiate(meleeFX, transform.position, Quaternion.identity, null);
            // Pointing the effect's right axis at the target rotates it to face the hit direction.
            meleeFXProjectile.transform.right = targetController.transform.position - meleeFXProjectile.transform.position;
        }
        if (meleeSFX)
        {
            Audio.SoundManager.Play(meleeSFX, AudioVolumes.EffectVolume);
        }

        LoadAttributes();
        foreach (var item in HitEffects)
        {
            item.Activate(targetController, entity, gameObject);
        }

        graphicsContainer.AttackAnimation();
        OnSkillActivated?.Invoke();
        return true;
    }

    private void SetLevel(int level)
    {
        // With damage 1, damagePerLevel 1 and level 3, the flat damage is 1 + 1 * 3 = 4.
        damageAttribute.Flat = damage + damagePerLevel * level;
    }

    private void LoadAttributes()
    {
        // Each hit effect reads the current attributes before it is activated.
        foreach (var i in HitEffects)
        {
            i.LoadAttributes(attributeController);
        }
    }
}
