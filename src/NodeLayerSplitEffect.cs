/*
 * Selects one of four effect lists by the current map tier, both when loading attributes and when
 * activating. Only the list for the tier seen at each call is touched; the other three are neither
 * loaded nor run.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodeLayerSplitEffect : EffectBase
{
    [SerializeField] private List<EffectBase> tier1Effects = new();
    [SerializeField] private List<EffectBase> tier2Effects = new();
    [SerializeField] private List<EffectBase> tier3Effects = new();
    [SerializeField] private List<EffectBase> tier4Effects = new();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // The tier is read again here rather than stored from LoadAttributes. If it changed
        // between the two calls, the list that runs is not the one that was loaded.
        switch (MapGlobalInfo.GetCurrentTier())
        {
            case MapGlobalInfo.GameplayTier.Tier1:
                tier1Effects.ForEach(x => x.Activate(target, owner, activator));
                break;
            case MapGlobalInfo.GameplayTier.Tier2:
                tier2Effects.ForEach(x => x.Activate(target, owner, activator));
                break;
            case MapGlobalInfo.GameplayTier.Tier3:
                tier3Effects.ForEach(x => x.Activate(target, owner, activator));
                break;
            case MapGlobalInfo.GameplayTier.Tier4:
                tier4Effects.ForEach(x => x.Activate(target, owner, activator));
                break;
            // Any tier outside Tier1–Tier4 makes activation do nothing.
            default:
                break;
        }
    }

    /// <summary>
    /// Only the current tier's list receives attributes. The lists for other tiers keep whatever
    /// they loaded earlier, if anything.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
        switch (MapGlobalInfo.GetCurrentTier())
        {
            case MapGlobalInfo.GameplayTier.Tier1:
                tier1Effects.ForEach(x => x.LoadAttributes(attributeController));
                break;
            case MapGlobalInfo.GameplayTier.Tier2:
                tier2Effects.ForEach(x => x.LoadAttributes(attributeController));
                break;
            case MapGlobalInfo.GameplayTier.Tier3:
                tier3Effects.ForEach(x => x.LoadAttributes(attributeController));
                break;
            case MapGlobalInfo.GameplayTier.Tier4:
                tier4Effects.ForEach(x => x.LoadAttributes(attributeController));
                break;
            default:
                break;
        }
    }
}
