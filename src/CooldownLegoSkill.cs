using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lego skill gated by its own cooldown: off cooldown it fires nextSkill, then its effects on its
/// own unit, and enters cooldown (scaled by haste unless scalesWithHaste is off). OnCooldownReset
/// fires when the cooldown ends. A coolup holds back the first use as well.
/// </summary>
public class CooldownLegoSkill : BaseSkill
{
    [SerializeField] private float cooldown = 5f;
    [SerializeField] private float coolup;
    [SerializeField] private bool scalesWithHaste = true;
    [SerializeField] private BaseSkill nextSkill;
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();

    private float remaining;
    private EntityController entity;
    private AttributeController attributeController;

    public event Action OnCooldownReset;

    public bool OffCooldown { get; private set; } = true;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    protected override void Start()
    {
        base.Start();
        if (coolup > 0f)
        {
            EnterCooldown(coolup);
        }
    }

    private void Update()
    {
        AdvanceCooldown(Time.deltaTime);
    }

    /// <summary>
    /// Fails while on cooldown, or when nextSkill fails; the cooldown reported is nextSkill's.
    /// </summary>
    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0f;
        if (!OffCooldown)
        {
            return false;
        }

        if (nextSkill && !nextSkill.TrySkill(out cooldown))
        {
            return false;
        }

        foreach (var effect in effects)
        {
            if (attributeController)
                effect.LoadAttributes(attributeController);
            effect.Activate(entity, entity, gameObject);
        }

        EnterCooldown();
        OnSkillActivated?.Invoke();
        return true;
    }

    public void EnterCooldown()
    {
        EnterCooldown(scalesWithHaste && attributeController ? attributeController.CalculateCooldown(cooldown) : cooldown);
    }

    /// <summary>
    /// Restarts the cooldown with the given seconds, as they are.
    /// </summary>
    public void EnterCooldown(float duration)
    {
        remaining = duration;
        OffCooldown = false;
    }

    public void AdvanceCooldown(float seconds)
    {
        if (OffCooldown)
        {
            return;
        }

        remaining -= seconds;
        if (remaining <= 0f)
        {
            ForceResetCooldown();
        }
    }

    public void ForceResetCooldown()
    {
        if (OffCooldown)
        {
            return;
        }

        remaining = 0f;
        OffCooldown = true;
        OnCooldownReset?.Invoke();
    }

    /// <summary>
    /// Sets the wait before the first use; it applies at Start.
    /// </summary>
    public void OverrideCoolup(float value)
    {
        coolup = value;
    }
}
