/*
 * Restores health to a target through its Health component, using a heal computed from a base
 * amount, a per-level bonus and the owner's heal attribute.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class HealEffect : EffectBase
{
    [FormerlySerializedAs("healAmount")]
    [SerializeField] public float HealAmount;
    [FormerlySerializedAs("healPerLevel")]
    [SerializeField] public float HealPerLevel;

    private AttributeValue healAttribute;

    private void Awake()
    {
        // Base amount only; LoadAttributes replaces it.
        healAttribute = new AttributeValue(HealAmount);
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        if (target.IsOfTag("noheal"))
        {
            return;
        }

        target.GetComponent<Health>()?.TakeHeal(new DamagePayload(healAttribute.Value, owner));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // The base grows linearly with level before the heal attribute is added: amount 10 and
        // per-level 2 at level 3 give 16.
        healAttribute = new AttributeValue(HealAmount + attributeController.GetLevel() * HealPerLevel) + attributeController.GetAttribute("heal");
    }
}
