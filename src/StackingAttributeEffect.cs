/*
 * Builds a new StackingAttributeBuff from the serialized settings on every activation and hands it
 * to the target's BuffController, with owner as the source. A target without a BuffController is
 * skipped. Every instance carries buffId as its Id.
 */
using UnityEngine;

public class StackingAttributeEffect : EffectBase
{
    [SerializeField]
    private string buffId = "StackingDamage";

    [SerializeField]
    private string attributeId = "dmg";

    [SerializeField]
    private AttributeValue stackValue = new(0, 5);

    [SerializeField]
    private int maxStack = 25;

    /// <summary>
    /// The default -1 means StackingAttributeBuff.Activate starts no expiry timer.
    /// </summary>
    [SerializeField]
    private float duration = -1;

    [SerializeField]
    private float stackLossDelay = -1;

    [SerializeField]
    private bool refreshTimer = true;

    [SerializeField]
    private bool displayAttributeOnIcon = false;

    [SerializeField]
    private Sprite buffIcon = null;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !target.TryGetComponent<BuffController>(out var targetBuffController))
        {
            return;
        }

        var newBuff = new StackingAttributeBuff()
        {
            Id = buffId,
            AttributeKey = attributeId,
            Duration = duration,
            Sprite = buffIcon,
            MaxStacks = maxStack,
            ValueStack = stackValue,
            RefreshTimer = refreshTimer,
            StackLossDelay = stackLossDelay,
            DisplayAttributeOnIcon = displayAttributeOnIcon
        };

        targetBuffController.ReceiveBuff(newBuff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
