/*
 * Gates a list of child effects behind a pool of charges. Each activation spends one charge and
 * passes its arguments to every child effect. When the pool reaches zero, a coroutine refills it
 * to capLimit after the cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivationsCapEffect : EffectBase
{
    [SerializeField]
    private int capLimit = 1;
    [SerializeField]
    private float cooldown = -1f;
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    private int cap;

    private void Awake ()
    {
        cap = capLimit;
    }

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        if (cap <= 0) return;

        cap--;
        if (cap <= 0)
        {
            // The reload runs on the owner when there is no activator, otherwise on this
            // component; with no host it never starts and cap stays at zero.
            MonoBehaviour cor = activator == null ? owner : this;
            if (cor != null)
            {
                cor.StartCoroutine(Reload());
            }
        }

        foreach (EffectBase effect in effects)
        {
            effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
        foreach (EffectBase effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }
    }

    private IEnumerator Reload ()
    {
        // A negative cooldown refills the charges after one frame.
        if (cooldown >= 0f)
        {
            yield return new WaitForSeconds(cooldown);
        }
        else
        {
            yield return null;
        }

        cap = capLimit;
    }
}
