/*
 * Holds the effects to apply on hit. A controller with an owner defers to that owner, so
 * GetEffects follows the chain to the first controller without one and returns that live list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnHitController : MonoBehaviour
{
    public OnHitController ownerOnHitController;
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();

    private void Awake ()
    {
        if (ownerOnHitController)
        {
            effects.AddRange(ownerOnHitController.effects);
        }
    }

    public void CopyEffects (OnHitController owner, bool setOwner = false)
    {
        if (!owner)
        {
            return;
        }

        // The copy is a new list, yet with setOwner true GetEffects ignores it and reads the
        // owner's list.
        effects = new List<EffectBase>(owner.GetEffects());
        if(setOwner)
        {
            ownerOnHitController = owner;
        }
    }

    public void AddEffect (EffectBase effectBase)
    {
        effects.Add(effectBase);
    }

    public void RemoveEffect (EffectBase effectBase)
    {
        effects.Remove(effectBase);
    }

    public List<EffectBase> GetEffects ()
    {
        if (!ownerOnHitController)
        {
            return effects;
        }

        return ownerOnHitController.GetEffects();
    }
}
