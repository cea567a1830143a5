/*
 * Counts activations on a present target, runs the main effects on each HitsToTrigger-th one and
 * runs the fail effects on every other one. Listeners get the new count before either list of
 * effects runs.
 */
using System;
using System.Collections.Generic;
using FM.FloatingText;
using UnityEngine;

public class XHitsDoStuffEffect : EffectBase
{
    public int HitsToTrigger = 3;
    [SerializeField] private List<EffectBase> effects;
    [SerializeField] private List<EffectBase> effectsFail;

    public Action<int> OnHitsChanged;

    private int hitsCurrent = 0;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A missing target is neither counted nor reported.
        if (!target) return;

        hitsCurrent++;
        // With HitsToTrigger 3, hits 1 and 2 run effectsFail and report 1 and 2, while hit 3
        // resets to 0, reports 0 and runs effects.
        if (hitsCurrent != HitsToTrigger)
        {
            OnHitsChanged?.Invoke(hitsCurrent);
            foreach (var a in effectsFail)
            {
                a.Activate(target, owner, activator);
            }
        }
        else
        {
            hitsCurrent = 0;
            OnHitsChanged?.Invoke(hitsCurrent);
            foreach (var a in effects)
            {
                a.Activate(target, owner, activator);
            }
        }
    }

    /// <summary>
    /// Both lists receive the attributes, so the effects of both branches are set up from the same
    /// attributes.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
        foreach (var a in effects)
        {
            a.LoadAttributes(attributeController);
        }
        foreach (var a in effectsFail)
        {
            a.LoadAttributes(attributeController);
        }
    }
}
