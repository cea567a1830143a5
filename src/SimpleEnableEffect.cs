/*
 * An effect that, on activation, sets one configured object active or inactive; it ignores target,
 * owner and activator and loads no attributes.
 */
using UnityEngine;

public class SimpleEnableEffect : EffectBase
{
    [SerializeField] private bool stateToSet = true;
    [SerializeField] private GameObject toEnable;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        toEnable.SetActive(stateToSet);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        
    }
}
