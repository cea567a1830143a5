/*
 * Heals the owner, not the target, though both must exist, and plays optional effects parented to
 * the owner.
 */
using UnityEngine;

public class SelfHealEffect : EffectBase
{
    [SerializeField] AttributeValue heal;
    [SerializeField] float healPerLevel;

    [SerializeField] AudioClip healSFX;
    [SerializeField] GameObject healVFX;

    AttributeValue finalHeal;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner) return;

        if (healVFX) Instantiate(healVFX, owner.transform);

        if (healSFX) Audio.SoundManager.Play(healSFX, 0.15f * AudioVolumes.EffectVolume, false);

        owner.GetComponent<Health>().TakeHeal(new DamagePayload(finalHeal.Value, owner));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Sums the base heal, level times healPerLevel, and the "heal" attribute; e.g. level 3
        // with healPerLevel 2 adds 6 to the base.
        finalHeal = this.heal + new AttributeValue(attributeController.GetLevel() * healPerLevel, 0) + attributeController.GetAttribute("heal");
    }
}
