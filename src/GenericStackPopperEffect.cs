/*
 * Reads the stack count of the target's buff with the configured id and deals that much damage,
 * attributed to the owner. It then plays an optional sound scaled by the effect volume.
 */
using UnityEngine;
using Audio;

public class GenericStackPopperEffect : EffectBase
{
    [SerializeField] private string buffIdNew = "";
    [SerializeField] private BuffId buffId;

    [SerializeField, Range(0f, 1f)] protected float SoundFXVolume = 1f;
    [SerializeField] protected AudioClip SoundFX;

    private void Awake()
    {
        // Resolved once in Awake. An empty buffIdNew falls back to the BuffId enum name.
        if (buffIdNew == "") buffIdNew = buffId.ToString();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        // Stops when the target has no buff with this id, or when the buff is not a
        // GenericStackBuff. This method does not remove the buff.
        if (!target.GetComponent<BuffController>().TryGetBuff(buffIdNew, out BuffBase buff)) return;
        if (buff is not GenericStackBuff stackBuff) return;
        target.GetComponent<Health>()?.TakeDamage(new DamagePayload(stackBuff.Count, owner));

        if(SoundFX)
        {
            SoundManager.Play(SoundFX, SoundFXVolume * AudioVolumes.EffectVolume, false);
        }

    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
