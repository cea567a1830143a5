/*
 * Registers its effects on this object's OnHitController while enabled and removes them when
 * disabled; Awake finds the controller before the first OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnHitRegisterer : MonoBehaviour
{
    [SerializeField]
    private List<EffectBase> effectList = new List<EffectBase>();

    private OnHitController onHitController;

    private void Awake ()
    {
        onHitController = gameObject.GetComponentPlugged<OnHitController>();
    }

    private void OnEnable ()
    {
        foreach (EffectBase effect in effectList)
        {
            onHitController.AddEffect(effect);
        }
    }

    private void OnDisable ()
    {
        foreach (EffectBase effect in effectList)
        {
            // Remove drops one matching entry per call, so listed duplicates come off one by one.
            onHitController.RemoveEffect(effect);
        }
    }
}
