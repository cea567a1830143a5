/*
 * Timed area damage. On Start it plays an optional sound and then pulses damageInstances times.
 * Each pulse can spawn a VFX and a sound, shake the screen and apply every listed effect to each
 * unit within radius. After the last pulse the snow particles are detached to fade out, and the
 * optional FadeAndDie is triggered.
 */
using System.Collections;
using System.Collections.Generic;
using BRAVETOR.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

public class DelayedDamageRepeating : MonoBehaviour
{
    [SerializeField] List<EffectBase> effects = new List<EffectBase>();
    [SerializeField] GameObject damageVFX;
    [SerializeField] FadeAndDie dieAtEnd;
    /// <summary>
    /// Number of pulses; 0 skips straight to the cleanup after the loop.
    /// </summary>
    [SerializeField] int damageInstances = 2;
    [SerializeField] float delay = 2;
    [SerializeField] float radius = 1;
    [SerializeField] bool screenShake = true;
    [SerializeField] bool skipFirst;
    [SerializeField] protected AudioClip SoundFX;
    [Range(0f, 1f)][SerializeField] protected float SoundFXVolume = 1f;
    [SerializeField] AudioClip damageFX;
    [Range(0f, 1f)][SerializeField] float damageFXVolume = 1f;

    [SerializeField] ParticleSystem snowParticles;

    AttributeController attributeController;

    EntityController entity;

    /// <summary>
    /// Negative means the first pulse waits delay like the others.
    /// </summary>
    [SerializeField] float firstDelay = -1f;

    void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    void Start()
    {
        if (SoundFX) Audio.SoundManager.Play(SoundFX, SoundFXVolume * AudioVolumes.EffectVolume, false);
        StartCoroutine(DelayedRepeater());
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    IEnumerator DelayedRepeater()
    {
        for (int i = 0; i < damageInstances; i++)
        {
            // For example, with 2 instances and delay 2, hits land at 2s and 4s; with firstDelay
            // 0.5 they land at 0.5s and 2.5s.
            if (firstDelay < 0 || i != 0)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return new WaitForSeconds(firstDelay);
            }

            // The VFX is parented here, so it moves with and is destroyed with this object.
            if (damageVFX) Instantiate(damageVFX, transform).gameObject.SetActive(true);
            if (damageFX) Audio.SoundManager.Play(damageFX, damageFXVolume * AudioVolumes.EffectVolume, false);

            DealDamage();
        }

        if (snowParticles)
        {
            var emission = snowParticles.emission;
            // Stopping emission and detaching lets particles already in the air finish even if
            // this object dies.
            emission.rateOverTime = 0;
            snowParticles.transform.SetParent(null);

            var main = snowParticles.main;
            main.loop = false;
        }

        if (dieAtEnd)
        {
            dieAtEnd.Activate();
        }
    }

    void DealDamage()
    {
        if (screenShake)
        {
            HelperExtras.Shake(1f, 1f, 0.2f);
        }

        // The owner's team is passed to the radius query; when it reports no units, nothing is
        // applied.
        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out var units, entity.Team)) return;

        // Attributes are reloaded once per pulse, before any unit is hit, so stat changes between
        // pulses are picked up.
        foreach (var effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }

        foreach (var unit in units)
        {
            foreach (var effect in effects)
            {
                effect.Activate(unit, entity, gameObject);
            }
        }
    }
}
