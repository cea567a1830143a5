using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene reaction to a unit's death: runs its effects on the dying unit, optionally only for units
/// with requiredTag.
/// </summary>
public class DeathTrigger : MonoBehaviour
{
    [SerializeField] private string requiredTag = "";
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();

    public void Activate(Health dyingUnitHealth)
    {
        var dyingEntity = dyingUnitHealth.GetComponent<EntityController>();

        if (!dyingEntity || (requiredTag != "" && !dyingEntity.IsOfTag(requiredTag)))
        {
            return;
        }

        foreach (var effect in effects)
        {
            effect.Activate(dyingEntity, null, dyingUnitHealth.gameObject);
        }
    }
}
