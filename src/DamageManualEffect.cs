/*
 * Deals a fixed damage amount to the target's Health and reports the damage actually dealt to
 * OnDamageController, if one is attached. LoadAttributes must run before Activate, since it
 * computes finalDamage. SetDamage changes only the base, so a new value takes effect at the next
 * LoadAttributes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageManualEffect : EffectBase
{
    [SerializeField]
    private List<string> scales = new List<string> { "dmg" };

    [SerializeField]
    private float mutableBaseDamage;

    private OnDamageController onDamageController;

    float finalDamage;

    private void Awake()
    {
        onDamageController = gameObject.GetComponentPlugged<OnDamageController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        Health targetHealth = target.GetComponent<Health>();
        
        if (!targetHealth) return;

        DamagePayload damageDealt = targetHealth.TakeDamage(new DamagePayload(finalDamage, owner));

        if (onDamageController)
        {
            // The reported value is the one returned by TakeDamage, which can differ from
            // finalDamage.
            onDamageController.DamageCaused(damageDealt.Value);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        var finalAux = new AttributeValue(mutableBaseDamage, 0);
        // Each listed attribute key is added onto the base; by default that is only "dmg".
        scales.ForEach(x => finalAux += attributeController.GetAttribute(x));
        finalDamage = finalAux.Value;
    }

    public void SetDamage(float damage)
    {
        mutableBaseDamage = damage;
    }
}
