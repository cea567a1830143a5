/*
 * Runs its child effects if the target dies shortly after being hit. Activation hooks a callback
 * to the target's death event through a coroutine on the target. The child effects then receive
 * the original target, owner and activator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnKillEffect : EffectBase
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !target.TryGetComponent(out Health targetHealth))
        {
            return;
        }

        target.StartCoroutine(DeathListener(targetHealth, (_) =>
        {
            foreach (EffectBase effect in effects)
            {
                effect.Activate(target, owner, activator);
            }
        }));
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
        foreach (EffectBase effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }
    }

    private IEnumerator DeathListener (Health targetHealth, Action<Health> action)
    {
        targetHealth.OnDiedEvent += action;
        // StartCoroutine runs the subscription immediately, and the handler stays attached only
        // until the coroutine resumes on the next frame.
        yield return null;
        targetHealth.OnDiedEvent -= action;
    }

    public void AddEffect (EffectBase newEffect)
    {
        effects.Add(newEffect);
    }

    public void AddEffect (List<EffectBase> newEffect)
    {
        newEffect.ForEach(x => effects.Add(x));
    }
}
