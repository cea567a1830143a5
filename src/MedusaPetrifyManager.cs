/*
 * Builds petrify progress for each target from repeated hits. A hit within resetDelay of the last
 * one adds the gap to the stored exposure, and a longer gap starts again from zero. At petrifyTime
 * the entry is dropped and a marker buff keyed by PetrifyId is applied. Root, disarm and
 * stone-tint buffs lasting petrifyDuration follow, and OnPetrifyTarget fires, only if that marker
 * is then found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Petrify build-up for Medusa's cone: a target exposed for petrifyTime without a gap longer than
/// resetDelay is rooted, disarmed and tinted stone for petrifyDuration, and OnPetrifyTarget is
/// raised with its Health.
/// </summary>
public class MedusaPetrifyManager : EffectBase
{
    private const string PetrifyId = "Petrify";

    public static event Action<Health> OnPetrifyTarget;

    [SerializeField] private float petrifyTime = 1.5f;
    [SerializeField] private float resetDelay = 0.5f;
    [SerializeField] private float petrifyDuration = 2f;
    [SerializeField] private Color stoneColor = Color.gray;
    [SerializeField] private Sprite petrifySprite;

    /// <summary>
    /// Per target: exposure in seconds and the Time.time of the last counted hit. With the
    /// defaults, hits at 0, 0.4, 0.8 and 1.2 store exposures 0, 0.4, 0.8 and 1.2, and a hit at 1.6
    /// reaches 1.6 and petrifies.
    /// </summary>
    private readonly Dictionary<EntityController, (float exposure, float lastHit)> exposures =
        new Dictionary<EntityController, (float exposure, float lastHit)>();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        var buffController = target.GetComponent<BuffController>();
        // A target that already has the marker returns before its entry is touched, so no exposure
        // builds while it is stone.
        if (!buffController || buffController.TryGetBuff(PetrifyId, out _))
        {
            return;
        }

        var exposure = 0f;
        if (exposures.TryGetValue(target, out var entry) && Time.time - entry.lastHit <= resetDelay)
        {
            exposure = entry.exposure + Time.time - entry.lastHit;
        }

        if (exposure < petrifyTime)
        {
            exposures[target] = (exposure, Time.time);
            return;
        }

        exposures.Remove(target);

        // A debuff-immune target keeps no marker and is not petrified.
        buffController.ReceiveBuff(new EmptyBuff(PetrifyId, petrifySprite, petrifyDuration), owner);
        if (!buffController.TryGetBuff(PetrifyId, out _))
        {
            return;
        }

        buffController.ReceiveBuff(new RootBuff { Duration = petrifyDuration, HardStop = true }, owner);
        buffController.ReceiveBuff(new DisarmBuff { Duration = petrifyDuration }, owner);
        buffController.ReceiveBuff(new ChangeColorBuff { Duration = petrifyDuration, Color = stoneColor }, owner);

        var health = target.GetComponent<Health>();
        if (health)
        {
            OnPetrifyTarget?.Invoke(health);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
