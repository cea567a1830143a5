/*
 * Passes an activation on to child effects at most once per target per wave, with an occasional
 * sound. Start subscribes to the spawner's end-of-wave event, which empties the list of affected
 * targets, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

public class VikingPermaFrostEffect : EffectBase
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    [Range(0.0f, 1f)]
    [SerializeField]
    private float soundFXVolume = 1f;
    [SerializeField]
    private AudioClip soundFX;
    private float cooldownAudio;
    /// <summary>
    /// Targets already hit this wave; later activations on them are ignored until Clear runs.
    /// </summary>
    private List<EntityController> alreadyAffected = new List<EntityController>();

    private void Start() => CombatSpawner.Instance.OnEndWave += new System.Action(this.Clear);

    private void OnDestroy() => CombatSpawner.Instance.OnEndWave -= new System.Action(this.Clear);

    private void Clear() => this.alreadyAffected.Clear();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!(bool) (Object) target || this.alreadyAffected.Contains(target))
            return;
        this.alreadyAffected.Add(target);
        // The sound plays at most once every 5 seconds. With hits at 1 s and 3 s it plays only at
        // 1 s, and the next one can play after 6 s.
        if ((bool) (Object) this.soundFX && (double) Time.time > (double) this.cooldownAudio)
        {
            this.cooldownAudio = Time.time + 5f;
            Audio.SoundManager.Play(this.soundFX, this.soundFXVolume * AudioVolumes.EffectVolume);
        }
        foreach (EffectBase effect in this.effects)
            effect.Activate(target, owner, activator);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Forwards the caster's attributes so child effects scale from the same controller.
        foreach (EffectBase effect in this.effects)
            effect.LoadAttributes(attributeController);
    }
}
