/*
 * On each try, finds units of the caster's team within range, picks the one with the lowest health
 * percentage and heals it, then turns the caster toward it and plays the attack animation, effect
 * and sound. Start sets the cooldown once from the level, lowering it linearly, and the caster's
 * heal attribute is added to the heal at each use.
 */
using Audio;
using System;
using System.Linq;
using UnityEngine;

public class HealSkill : BaseSkill, IHeal
{
    [SerializeField] private float cooldown = 1;
    [SerializeField] private float cooldownReductionPerLevel = .75f;
    [SerializeField] private bool canHealSelf;
    [SerializeField] private float healAmount;
    [SerializeField] private GameObject healFX;
    [SerializeField] private AudioClip healSFX;
    [SerializeField] private float range;

    private AttributeController  attributeController;
    private EntityController     entityController;
    private AttributeValue       cooldownAttribute;
    private EntityController     entity;
    private GraphicsContainer    graphicsContainer;
    private AttributeValue       healAttribute;

    public void MultiplyHeal(float modifier)
    {
        // The serialized field changes and healAttribute is rebuilt from it, so heals use the new amount.
        healAmount *= modifier;
        healAttribute = new AttributeValue(healAmount);
    }

    void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        entityController = gameObject.GetComponentPlugged<EntityController>();

        cooldownAttribute = new AttributeValue(cooldown);
        healAttribute = new AttributeValue(healAmount);
    }

    protected override void Start()
    {
        base.Start();

        SetLevel(attributeController.GetLevel());
    }

    public void SetLevel(int level)
    {
        // With cooldown 1 and reduction 0.75, level 1 gives a flat value of 0.25;
        // CalculateCooldown turns the attribute into the reported cooldown.
        cooldownAttribute.Flat = cooldown - (level * cooldownReductionPerLevel);
    }

    public override bool TrySkill(out float cooldown)
    {
        // The cooldown is reported even when the try fails and no heal happens.
        cooldown = attributeController.CalculateCooldown(cooldownAttribute);

        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, range, out var units, entity.Team, true, false))
            return false;

        if (!canHealSelf)
        {
            // Without self-healing the caster is removed, and an empty list ends the try.
            units.Remove(entity);

            if (units.Count == 0)
                return false;
        }

        // Heals the unit with the least HP percentage.
        var minimum = units
                      .Select(it => it.GetComponent<Health>())
                      .Aggregate((a, b) => a.GetPercentage() < b.GetPercentage() ? a : b);

        // The chosen unit has the lowest percentage, so if it is at full health nobody needs
        // healing and the try fails.
        if (Math.Abs(minimum.GetPercentage() - 1) < float.Epsilon)
            return false;

        // The heal attribute is read at each use, so changes to it apply without rebuilding
        // healAttribute.
        minimum.TakeHeal(new DamagePayload((healAttribute + attributeController.GetAttribute("heal")).Value, entityController));

        graphicsContainer.LookAt(minimum.transform);
        graphicsContainer.AttackAnimation();
        OnSkillActivated?.Invoke();

        if (healFX)
        {
            Instantiate(healFX, minimum.transform);
        }

        if (healSFX)
        {
            SoundManager.Play(healSFX, 0.3f * AudioVolumes.EffectVolume);
        }

        return true;
    }
}
