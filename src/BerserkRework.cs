/*
 * Builds up a berserk meter from positive incoming damage and shows it on the casting bar. When
 * the total reaches damageToBerserk, it runs the berserk effects and keeps hits from being lethal
 * for `duration` seconds. It then runs the end effects and starts the cooldown. Handlers on
 * Health's pre-damage events do both jobs: TakeDamage charges the meter, and Immortal clears
 * IsLethal while berserk lasts. isCooldown stops any further charging until the cooldown component
 * raises OnCooldownReset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BerserkRework : MonoBehaviour
{
    [SerializeField] private CooldownLegoSkill cooldownLego;
    [SerializeField] private int damageToBerserk = 15;
    [SerializeField] private float duration = 10;
    [SerializeField] private List<EffectBase> effectsBerserk = new List<EffectBase>();
    [SerializeField] private List<EffectBase> effectsUnserk = new List<EffectBase>();
    [SerializeField] private List<EffectBase> effectsImmortal = new List<EffectBase>();

    private float damageTaken;
    private bool isCooldown;
    private bool isBerserk;
    private bool immortalEffectsFlag = true;
    private EntityController entityController;
    private AttributeController attributeController;
    private Health health;
    private CastingBar castingBar;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        health = gameObject.GetComponentPlugged<Health>();
        entityController = gameObject.GetComponentPlugged<EntityController>();
        castingBar = gameObject.GetComponentPlugged<CastingBar>();
    }

    private void UpdateMeter(float value)
    {
        castingBar.SetValue(damageTaken / damageToBerserk);
    }

    private void OnEnable()
    {
        // The same priority and handler pairs are removed in OnDisable, and the coroutines started
        // below are the ones the disable stopped.
        health.OnBeforeDamageDealt += (-10, TakeDamage);
        health.OnBeforeDamagePercentDealt += (-10, TakeDamage);
        cooldownLego.OnCooldownReset += OnCooldownReset;

        // A disable stops the berserk's coroutines, so a berserk still going starts them again.
        if (isBerserk)
        {
            StartCoroutine(BarDuringBerserk());
            // The restarted BerserkEnd waits the full duration again, so a disable in the middle
            // of a berserk makes it last longer.
            StartCoroutine(BerserkEnd());
        }
    }

    private void OnDisable()
    {
        health.OnBeforeDamageDealt -= (-10, TakeDamage);
        health.OnBeforeDamagePercentDealt -= (-10, TakeDamage);
        cooldownLego.OnCooldownReset -= OnCooldownReset;
    }

    private DamagePayload TakeDamage(DamagePayload payload)
    {
        // After a trigger, charging stays off until OnCooldownReset. Zero or negative values
        // neither charge nor reset the meter.
        if (isCooldown || payload.Value <= 0)
        {
            return payload;
        }

        // Example with damageToBerserk 15: a hit of 6 shows 6/15 = 0.4 on the bar. A later hit of
        // 10 brings the total to 16 and triggers berserk, and the extra 1 is dropped when
        // damageTaken is reset to 0.
        damageTaken += payload.Value;

        if (damageTaken >= damageToBerserk)
        {
            StartCoroutine(BarDuringBerserk());
            
            // Cleared here so the triggering hit itself is non-lethal, whether or not the Immortal
            // handler added just below runs for this same hit.
            payload.IsLethal = false;
            health.OnBeforeDamageDealt += (-10, Immortal);
            health.OnBeforeDamagePercentDealt += (-10, Immortal);
            
            damageTaken = 0;
            isCooldown = true;
            isBerserk = true;
            // Re-armed on each berserk, so the immortal effects can fire at most once per berserk.
            immortalEffectsFlag = true;
            StartCoroutine(BerserkEnd());

            // Apply effects
            foreach (EffectBase effect in effectsBerserk)
            {
                effect.LoadAttributes(attributeController);
                effect.Activate(entityController, entityController, entityController.gameObject);
            }
            return payload;
        }

        castingBar.SetValue(damageTaken / damageToBerserk);
        return payload;
    }

    private DamagePayload Immortal(DamagePayload payload)
    {
        if (payload.Value <= 0)
        {
            return payload;
        }

        payload.IsLethal = false;

        // The flag is true and the hit is at least the current health, so this hit would reach
        // zero. The immortal effects fire only for the first such hit; later ones are still
        // non-lethal but fire nothing.
        if(immortalEffectsFlag && health.GetCurrent() <= payload.Value)
        {
            immortalEffectsFlag = false;
            foreach (EffectBase effect in effectsImmortal)
            {
                effect.LoadAttributes(attributeController);
                effect.Activate(entityController, entityController, entityController.gameObject);
            }
        }

        return payload;
    }

    private IEnumerator BerserkEnd()
    {
        // After the berserk time, the immortal hooks come off, the end effects run and the
        // cooldown starts. The cooldown's reset later turns charging back on.
        yield return new WaitForSeconds(duration);

        health.OnBeforeDamageDealt -= (-10, Immortal);
        health.OnBeforeDamagePercentDealt -= (-10, Immortal);
        isBerserk = false;

        foreach (EffectBase effect in effectsUnserk)
        {
            effect.LoadAttributes(attributeController);
            effect.Activate(entityController, entityController, entityController.gameObject);
        }

        cooldownLego.EnterCooldown();
    }

    IEnumerator BarDuringBerserk()
    {
        castingBar.SetValue(1);
        castingBar.SetColor(Color.red);

        // The bar drains in step with time: with duration 10, it shows 0.75 after 2.5 seconds.
        float time = duration;

        while(time > 0)
        {
            time -= Time.deltaTime;
            castingBar.SetValue(time/duration);
            yield return null;
        }    

        castingBar.SetValue(0);
        castingBar.SetColor(Color.white);
    }

    private void OnCooldownReset()
    {
        isCooldown = false;
    }
}
