using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a SynergyData: the party hero counts at which the synergy reaches each tier, and the
/// bonus each party unit gets in combat. The bonus object carries its values per level in its
/// AttributeController (level = tier - 1), plus attributesPerLoop for every endless loop.
/// </summary>
public class SynergyBonusBase : MonoBehaviour
{
    [SerializeField] private List<int> tierThresholds = new List<int> { 2, 4, 6 };
    [SerializeField] private GameObject bonusPrefab;

    public List<AttKeyValue> attributesPerLoop = new List<AttKeyValue>();

    public int MaxStacks => tierThresholds.Count == 0 ? 0 : tierThresholds[tierThresholds.Count - 1];

    public int GetCurrentTier(int amount)
    {
        return tierThresholds.FindAll(x => x <= amount).Count;
    }

    public int GetAmountForNextTier(int amount)
    {
        int next = tierThresholds.Find(x => x > amount);
        return next > amount ? next - amount : 0;
    }

    public virtual void EnableSynergyBonus(EntityController entity, int amount)
    {
        int tier = GetCurrentTier(amount);
        if (tier <= 0 || !bonusPrefab || !entity) return;

        GameObject bonus = Instantiate(bonusPrefab, entity.transform);
        if (bonus.TryGetComponent(out AttributeController attributes))
        {
            attributes.SetLevel(tier - 1);
            if (!DuelProgressManager.IsGameModeDuel)
            {
                foreach (AttKeyValue attribute in attributesPerLoop)
                {
                    attributes.AddAttributeValue(attribute.Key, attribute.Value * MapGlobalInfo.currentLoop);
                }
            }
        }

        bonus.SetActive(true);
    }
}
