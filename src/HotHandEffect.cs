/*
 * Gives the target a StackingAttributeBuff on "cdr" under the fixed Id buffId. The serialized
 * maxStacks, duration and icon are passed through unchanged.
 */
using UnityEngine;

/// <summary>
/// Picking up a hot hand gives the target a stack of haste ("cdr" multiplier).
/// </summary>
public class HotHandEffect : EffectBase
{
    [SerializeField] private string buffId = "HotHand";
    [SerializeField] private float hastePerStack = 10f;
    [SerializeField] private int maxStacks = -1;
    [SerializeField] private float duration = -1f;
    [SerializeField] private Sprite buffIcon;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        // A target without a BuffController gets nothing, the same as a missing target.
        var buffController = target.GetComponent<BuffController>();
        if (!buffController)
        {
            return;
        }

        // A new buff object is built for each activation, with 0 as the first value and
        // hastePerStack as the second.
        buffController.ReceiveBuff(new StackingAttributeBuff
        {
            Id = buffId,
            AttributeKey = "cdr",
            ValueStack = new AttributeValue(0f, hastePerStack),
            MaxStacks = maxStacks,
            Duration = duration,
            Sprite = buffIcon
        }, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
