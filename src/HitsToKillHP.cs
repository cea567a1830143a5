/*
 * Turns the entity's health into a hit counter. Every positive damage becomes 1, and unless
 * reduceHeal is off, every heal above 1 also becomes 1. A single bar line matches this.
 */
using UnityEngine;

public class HitsToKillHP : MonoBehaviour
{
    private Health health;
    private HealthBar healthBar;
    [SerializeField] private bool reduceHeal = true;

    private void Awake()
    {
        health = gameObject.GetComponentPlugged<Health>();
        healthBar = gameObject.GetComponentPlugged<HealthBar>();
    }

    private void Start()
    {
        healthBar.ChangeBarLines(1);
        health.OnBeforeDamageDealt += (-99, (DamagePayload payload) => 
        {
            // Zero or negative damage passes through unchanged.
            if (payload.Value <= 0) return payload;
            payload.Value = 1;
            return payload;
        });
        if (!reduceHeal) return;
        health.OnBeforeHealDealt += (-99, (DamagePayload payload) =>
        {
            if (payload.Value <= 1) return payload;
            payload.Value = 1;
            return payload;
        });
    }
}
