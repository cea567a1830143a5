/*
 * Applies a list of effects to every unit a radius query returns around this object. It then plays
 * the optional sound, shockwave and floating text, the attack animation and OnSkillActivated. The
 * cooldown comes from the entity's AttributeController, with the serialized cooldown set as the
 * flat base in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class MassBuffSkill : BaseSkill
{
    [SerializeField] private float cooldown = 1f;
    private readonly AttributeValue cooldownAttribute = new AttributeValue();
    [SerializeField]
    private float range = 3f;

    [SerializeField]
    private List<EffectBase> effects;
    [SerializeField]
    private bool flagDebuff;
    [SerializeField]
    private AudioClip[] sfx;
    [SerializeField]
    private GameObject vfxShockwave;
    [SerializeField]
    private FloatingTextEffect floatingText;
    [SerializeField]
    private bool isGlobal = false;

    private AttributeController attributeController;
    private EntityController entity;
    private GraphicsContainer graphicsContainer;

    private float timer = 0;
    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    protected override void Start()
    {
        base.Start();
        cooldownAttribute.Flat = cooldown;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    public override bool TrySkill(out float cooldown)
    {
        // The cooldown is computed before the target search, so the out value is set even when the
        // skill fails.
        cooldown = attributeController.CalculateCooldown(cooldownAttribute);

        // When the query returns false, the method returns false before any effect, sound or
        // animation runs.
        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, range, out List<EntityController> targets, entity.Team, !flagDebuff, isGlobal)) return false;
        foreach (var item in targets)
        {
            foreach (var itemEffect in effects)
            {
                // Attributes are reloaded into each effect right before it activates on each
                // target.
                itemEffect.LoadAttributes(attributeController);
                itemEffect.Activate(item, entity, gameObject);
            }
        }

        if (sfx.Length > 0)
        {
            // Random.Range with integers excludes the upper bound, so the index stays within 0 to
            // sfx.Length - 1.
            Audio.SoundManager.Play(sfx[UnityEngine.Random.Range(0, sfx.Length)], AudioVolumes.EffectVolume);
        }

        if (vfxShockwave)
        {
            Instantiate(vfxShockwave, transform.position, Quaternion.identity);
        }

        if (floatingText)
        {
            floatingText.PlayAtPosition(transform.position);
        }

        graphicsContainer.AttackAnimation();
        OnSkillActivated?.Invoke();

        return true;
    }
}
