/*
 * A melee area skill: it first checks that an enemy is within a short range, then damages every
 * enemy within a wider radius of the caster. It also spawns an effect aimed at the first unit hit,
 * plays a sound and turns the graphics toward the nearest target. Components are fetched in Awake
 * and the damage and cooldown bases are set in Start, so TrySkill relies on both having run.
 */
using Audio;
using UnityEngine;

public class CleaveSkill : BaseSkill, IRadius
{
    [SerializeField] private float damage;
    [SerializeField] private float cooldown = 1f;
    [SerializeField] private float radius = 2f;
    [SerializeField] private float range = 1.5f;
    [SerializeField] private GameObject meleeFX;
    [SerializeField] private AudioClip meleeSFX;

    private AttributeController attributeController;
    private EntityController entity;
    private GraphicsContainer graphicsContainer;

    /// <summary>
    /// The Flat bases are filled in Start from the serialized fields, and TrySkill reads them on
    /// each activation.
    /// </summary>
    private readonly AttributeValue cooldownAttribute = new();
    private readonly AttributeValue damageAttribute = new();

    /// <summary>
    /// Scaling compounds across calls: with a radius of 2, two calls with 1.5 give 4.5. This
    /// changes the hit area and the effect scale, but not the range check.
    /// </summary>
    public void MultiplyRadius(float modifier)
    {
        radius *= modifier;
    }

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    protected override void Start()
    {
        base.Start();
        // SetLevel runs before damage is copied into damageAttribute, so the level bonus is part
        // of the flat base: damage 10 at level 3 gives Flat 13.
        SetLevel(attributeController.GetLevel());
        damageAttribute.Flat = damage;
        cooldownAttribute.Flat = cooldown;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    public void SetLevel(int level)
    {
        // Each call adds again to the raw field, and it reaches damageAttribute only if it happens
        // before Start copies the value.
        damage += level;
    }

    public override bool TrySkill(out float cooldown)
    {
        // The cooldown is set before the target checks, so callers get a value even when the skill
        // returns false.
        cooldown = attributeController.CalculateCooldown(cooldownAttribute);

        // This gate uses range (default 1.5), while the hit query below uses radius (default 2),
        // so units out to the radius are hit once one enemy is close.
        if (!TargetSelectionHelper.GetClosestUnitInRadius(transform.position, range, out var closestUnit, entity.Team, false))
            return false;

        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out var unitsInRange, entity.Team,
                getAllies: false, ignoreLOS: false))
            return false;

        // Computed once as the skill's own attribute plus the entity's "dmg" attribute, and dealt
        // equally to each unit in the radius.
        var skillDamage = (damageAttribute + attributeController.GetAttribute("dmg")).Value;
        foreach (var unitInRange in unitsInRange)
        {
            var unitHealth = unitInRange.GetComponent<Health>();
            unitHealth?.TakeDamage(new DamagePayload(skillDamage, entity));
        }

        if (meleeFX)
        {
            var fx = Instantiate(meleeFX, transform.position, Quaternion.identity);
            fx.transform.localScale *= radius;
            // Turns the effect's right axis toward the first unit in the hit list.
            fx.transform.right = unitsInRange[0].transform.position - fx.transform.position;
        }

        if (meleeSFX)
        {
            SoundManager.Play(meleeSFX, AudioVolumes.EffectVolume);
        }

        graphicsContainer.LookAt(closestUnit.transform, 2f);

        // Fired only on the success path, after damage, effects and facing.
        OnSkillActivated?.Invoke();
        return true;
    }
}
