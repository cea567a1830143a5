using UnityEngine;

/// <summary>
/// Plays a sound and spawns a visual effect on the target, else on the activator, else on this
/// object.
/// </summary>
public class FXEffect : EffectBase
{
    [SerializeField] private GameObject fxPrefab;
    [SerializeField] private AudioClip soundFX;
    [SerializeField, Range(0f, 1f)] private float soundFXVolume = 1f;

    public void Activate()
    {
        Activate(null, null, null);
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (soundFX)
        {
            Audio.SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);
        }

        if (!fxPrefab)
        {
            return;
        }

        var origin = target ? target.transform : activator ? activator.transform : transform;
        Instantiate(fxPrefab, origin.position, fxPrefab.transform.rotation).SetActive(true);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
