/*
 * Holds one trigger of a node asset with its rewards, plus a reward record that can be copied
 * field by field. A trigger converted from text keeps its raw reward lines in RewardsOld, while
 * the structured Rewards list starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InteractionNodeTriggerRework
{
    public string Trigger;
    public List<InteractionNodeReward> Rewards = new();
    public List<string> RewardsOld = new();

    public InteractionNodeTriggerRework()
    {
        
    }

    public InteractionNodeTriggerRework(InteractionNodeTriggers oldData)
    {
        Trigger = oldData.trigger;

        // A new list, so later changes here do not alter the parsed trigger's reward list.
        RewardsOld = new List<string>(oldData.rewards);
    }

    public void Work()
    {
    }
}

[Serializable]
public class InteractionNodeReward
{
    public InteractionNodeRewardType Type;
    public int Value;
    public List<int> ValueRange = new();
    public string TokenType = "";
    public ItemData ItemData;
    public List<ItemData> ItemDataRange = new();
    public string ItemRarity = "";
    public InteractionNodeRewardTarget Target;

    public InteractionNodeReward()
    {
        
    }
    
    /// <summary>
    /// ValueRange and ItemDataRange are shared by reference, so
    /// editing them affects both objects.
    /// </summary>
    public InteractionNodeReward(InteractionNodeReward toCopy)
    {
        Type = toCopy.Type;
        Value = toCopy.Value;
        ValueRange = toCopy.ValueRange;
        TokenType = toCopy.TokenType;
        ItemData = toCopy.ItemData;
        ItemDataRange = toCopy.ItemDataRange;
        ItemRarity = toCopy.ItemRarity;
        Target = toCopy.Target;
    }
}
