/*
 * Mana shield buff that absorbs damage before Health applies it and shows its fill on the casting
 * bar. Activate fetches components, sizes the shield, and hooks attribute changes and the
 * before-damage pipeline. It then shows the bar, and Deactivate removes both hooks. The shield's
 * maximum follows MaxHealth and the Cooldown multiplier, and the current value keeps the same fill
 * fraction whenever the maximum changes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

public class MedusaManaShieldBuff : BuffBase
{
    public const string ID = "ManaShield";

    private float healthScale = 25;
    private float hasteScale = 200;

    private CastingBar castingBar;
    /// <summary>
    /// Starting at 1/1 means the first UpdateShieldHealth sees a 100% fill, so the shield begins
    /// full at its computed maximum.
    /// </summary>
    private float currentValue = 1f;
    private float maxValue = 1f;

    private float baseValue;

    private Health health;
    private AttributeController attributeController;
    
    public bool HasCharge => currentValue > 0;

    public MedusaManaShieldBuff()
    {
        Id = ID;
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        attributeController = buffController.GetComponent<AttributeController>();
        castingBar = buffController.GetComponent<CastingBar>();
        health = buffController.GetComponent<Health>();

        UpdateShieldHealth();
        attributeController.OnAttributeChange += UpdateShieldHealth;
        // Registered with priority -10 in the damage pipeline; removal passes the same pair.
        health.OnBeforeDamageDealt += (-10, DamageReduction);
        castingBar.Show();
        
        return true;
    }

    private void UpdateShieldHealth(string attKey)
    {
        if (attKey == AttributeConstants.MaxHealth || attKey == AttributeConstants.Cooldown)
        {
            UpdateShieldHealth();
        }
    }

    private void UpdateShieldHealth()
    {
        // Example: MaxHealth 200 at scale 25 adds 50, and Cooldown multiplier 10 at scale 200
        // multiplies by 1.2, giving 60. A shield at 30/60 that grows to a maximum of 80 becomes
        // 40/80. The maximum never drops below 1.
        float percent = currentValue / maxValue;
        maxValue = baseValue;
        maxValue += attributeController.GetAttribute(AttributeConstants.MaxHealth).Value * healthScale / 100;
        maxValue *= (1 + attributeController.GetAttribute(AttributeConstants.Cooldown).Mult * hasteScale / 10000);
        maxValue = Mathf.Max(1, maxValue);

        currentValue = maxValue * percent;
        castingBar.SetValue(percent);
    }

    private DamagePayload DamageReduction(DamagePayload payload)
    {
        DamagePayload myPayload = payload;
        // Example: shield 40 hit for 25 leaves 15 shield; hit for 50 it drops to 0.
        float dmgReduced = payload.Value - currentValue;
        float remainingShield = Mathf.Max(currentValue - payload.Value, 0);
        myPayload.Value = dmgReduced;

        currentValue = remainingShield;
        castingBar.SetValue(currentValue / maxValue);
        return payload;
    }

    public void RestoreShield(float ammout)
    {
        currentValue = Mathf.Min(currentValue + ammout, maxValue);
        castingBar.SetValue(currentValue / maxValue);
    }

    public override void Deactivate()
    {
        attributeController.OnAttributeChange -= UpdateShieldHealth;
        health.OnBeforeDamageDealt -= (-10, DamageReduction);
    }

    public override void Stack(BuffBase newInstance)
    {
    }

    public string Print()
    {
        return $"{currentValue}/{maxValue}";
    }
}
