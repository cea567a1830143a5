/*
 * Applies a set of effects to units around this entity when the combat spawner ends a wave, and
 * optionally once at Start. Start subscribes to OnEndWave and OnDisable unsubscribes.
 * TriggerEffects finds units within radius 99 for the entity's team, activates every effect on
 * each unit and spawns fx on each, then plays sfx once.
 */
using System.Collections.Generic;
using Audio;
using UnityEngine;

/// <summary>
/// A Skill Component that casts a set of effects when triggered by a spawn wave being finished.
/// </summary>
public class WaveTriggerSkill : MonoBehaviour
{
    [SerializeField] private List<EffectBase> effects;
    [SerializeField] GameObject fx;
    [SerializeField] AudioClip sfx;
    [SerializeField] bool castOnStart = false;

    private EntityController entity;
    private AttributeController attributeController;

    private void Awake()
    {
        // Searches this object first, then its parents, then its children.
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    void Start()
    {
        CombatSpawner.Instance.OnEndWave += TriggerEffects;

        if (castOnStart)
        {
            TriggerEffects();
        }
    }

    private void OnDisable()
    {
        CombatSpawner.Instance.OnEndWave -= TriggerEffects;
    }

    [ContextMenu("Trigger")]
    void TriggerEffects()
    {
        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 99f, out var friendlies, entity.Team)) return;

        foreach (var friendly in friendlies)
        {
            foreach(EffectBase effect in effects) 
            {
                // Attributes are reloaded before each activation, for every unit.
                effect.LoadAttributes(attributeController);
                effect.Activate(friendly, entity, gameObject);
            }

            if (fx)
            {
                Instantiate(fx, friendly.transform);
            }
        }

        if (sfx)
        {
            // The volume is 30 percent of the effect volume setting.
            SoundManager.Play(sfx, 0.3f * AudioVolumes.EffectVolume);
        }
    }
}
