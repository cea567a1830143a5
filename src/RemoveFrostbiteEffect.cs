/*
 * Gives the target short protection from frostbite. A sound plays unless the target is already
 * immune. The target then receives a FrostbiteImmunity buff that gets shorter as difficulty rises,
 * a quarter-second OwlDamageImmune buff, and a cut of stackRemove in its existing Frostbite
 * stacks.
 */
using UnityEngine;
using BRAVETOR.PartyManagement.Synergies.Instances;
using Audio;

/// <summary>
///     This effect tries to get the frostbite buff (if any) that the target already has, so it can be reduced.
/// </summary>
public class RemoveFrostbiteEffect : EffectBase
{
    [Range(0, 1)]
    [SerializeField] private float soundFXVolume = 1;
    [SerializeField] private AudioClip soundFX;
    [SerializeField] private float stackRemove = 5;
    [SerializeField] private Sprite protectionSprite;


    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

        BuffController targetBuffController = target.GetComponent<BuffController>();

        // The immunity check runs before the new immunity buff is added, so the sound plays only
        // when no protection was active.
        if (soundFX && !targetBuffController.TryGetBuff("FrostbiteImmunity", out var _))
        {
            SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);
        }

        float time;

        // Immunity lasts 4 seconds at the default difficulty, 2 at difficulty 1 and 0.5 at
        // difficulty 2.
        switch (DifficultyManager.Instance.GetDifficulty())
        {
            case 1:
                time = 2;
                break;
            case 2:
                time = 0.5f;
                break;
            default:
                time = 4;
                break;
        }

        targetBuffController.ReceiveBuff(new EmptyBuff("FrostbiteImmunity", protectionSprite, time), owner);
        targetBuffController.ReceiveBuff(new EmptyBuff("OwlDamageImmune", null, 0.25f), owner);

        // The buff is cast to FrostbiteBuff to reach ReduceStacks; with stackRemove 5, five stacks
        // are taken off.
        if (targetBuffController.TryGetBuff("Frostbite", out var buff))
        {
            ((FrostbiteBuff)buff).ReduceStacks(stackRemove);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
       
    }
}
