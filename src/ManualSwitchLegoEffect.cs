using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lego effect with a switch set from code: it runs activeEffects while on and inactiveEffects
/// while off.
/// </summary>
public class ManualSwitchLegoEffect : EffectBase, IManualSwitch
{
    [SerializeField] private bool active;
    [SerializeField] private List<EffectBase> activeEffects = new List<EffectBase>();
    [SerializeField] private List<EffectBase> inactiveEffects = new List<EffectBase>();

    public void SetState(bool active = false)
    {
        this.active = active;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        (active ? activeEffects : inactiveEffects).ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        activeEffects.ForEach(x => x.LoadAttributes(attributeController));
        inactiveEffects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
