using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Picks between two effect lists by the target's health fraction against splitPercent; inside the
/// band splitPercent ± splitTolerance both lists fire. Example with split 0.5 and tolerance 0.05:
/// at 0.52 both checks pass (0.52 ≥ 0.45 and ≤ 0.55), while at 0.7 only overEffects run. A null
/// target or one without Health triggers nothing.
/// </summary>
public class BranchOnHealthEffect : EffectBase
{
    [SerializeField]
    [Range(0, 1)]
    private float splitPercent = 1;
    [SerializeField]
    private float splitTolerance;
    [SerializeField]
    private List<EffectBase> overEffects = new List<EffectBase>();
    [SerializeField]
    private List<EffectBase> underEffects = new List<EffectBase>();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;
        Health targetHealh = target.GetComponent<Health>();
        if (!targetHealh)
            return;

        float currentPercent = targetHealh.GetPercentage();

        if (currentPercent >= splitPercent - splitTolerance)
        {
            overEffects.ForEach(x => x.Activate(target, owner, activator));
        }
        if (currentPercent <= splitPercent + splitTolerance)
        {
            underEffects.ForEach(x => x.Activate(target, owner, activator));
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Both lists are loaded, because the branch is only chosen later, at activation.
        overEffects.ForEach(x => x.LoadAttributes(attributeController));
        underEffects.ForEach(x => x.LoadAttributes(attributeController));
    }
}
