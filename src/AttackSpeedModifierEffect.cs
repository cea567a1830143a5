/*
 * Gives the target an AttackSpeedModifierBuff. The buff's factor grows with the source's level,
 * and its duration adds the source's duration attribute to a base value.
 */
using UnityEngine;

public class AttackSpeedModifierEffect : EffectBase
{
    [SerializeField] private BuffId buffId = BuffId.AtkSpeedBerserk;
    [SerializeField] private string buffIdNew = "";
    [SerializeField] private float duration = 3f;
    [SerializeField] private float factor = 0.5f;
    [SerializeField] private float factorPerLevel = 0.25f;
    [SerializeField] private Sprite buffIcon;

    private float factorTotal;
    private AttributeValue durationAttribute = new();

    private void Awake()
    {
        // An empty id falls back to the name of the enum value.
        buffIdNew = buffIdNew == "" ? buffId.ToString() : buffIdNew;

        durationAttribute.Flat = duration;
        factorTotal = factor;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        // The target is expected to have a BuffController. Until LoadAttributes runs, the values
        // set in Awake are used.
        target.GetComponent<BuffController>().ReceiveBuff(new AttackSpeedModifierBuff(factorTotal, durationAttribute.Value, buffIcon, buffIdNew), owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Level 2, for example, gives 0.5 + 0.25 × 2 = 1.0.
        factorTotal = factor + factorPerLevel * attributeController.GetLevel();
        // The base duration is added as Flat, so the attribute's Mult scales the base and the
        // bonus flat durations alike.
        durationAttribute = attributeController.GetAttribute(AttributeConstants.Duration) + new AttributeValue(duration, 0);
    }
}
