/*
 * Passes activations to its inner effects only after it has come online. It starts inactive, and
 * LoadAttributes starts a timer that turns it on after autoTurnOnTime seconds. A negative
 * autoTurnOnTime leaves it off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartsOfflineEffect : EffectBase
{
    [SerializeField]
    private float autoTurnOnTime = -1f;

    [SerializeField]
    private List<EffectBase> effects;

    private bool active;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        print(active);

        // While inactive, activations are dropped rather than queued.
        if (!active)
            return;

        foreach (var effect in effects)
        {
            effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Each call starts another timer; the first to finish sets active, which is never cleared
        // afterwards.
        StartCoroutine(Timer());

        foreach (var effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }
    }

    private IEnumerator Timer()
    {
        if (autoTurnOnTime < 0)
            yield break;

        yield return new WaitForSeconds(autoTurnOnTime);

        active = true;
    }
}
