using UnityEngine;

/// <summary>
/// Gives the target a DamageModifierBuff built from this effect's current duration and damage
/// values. Awake sets base values so Activate works before any LoadAttributes call. LoadAttributes
/// then scales damage by the owner's level and adds the "duration" attribute.
/// </summary>
public class DamageModifierEffect : EffectBase
{
    [SerializeField] BuffId buffId = BuffId.DmgUp;
    [SerializeField] string buffIdNew = "";
    /// <summary>
    /// With these defaults, a level 2 owner gets 50 + 25 × 2 = 100.
    /// </summary>
    [SerializeField] float damageFactor = 50;
    [SerializeField] float damageFactorLevel = 25;
    [SerializeField] float duration = 6;
    [SerializeField] Sprite buffIcon;

    AttributeValue durationAttribute = new();
    AttributeValue damageAttribute = new();
    
    void Awake()
    {
        durationAttribute = new AttributeValue(duration, 0f);
        damageAttribute = new AttributeValue(damageFactor, 0f);

        if (buffIdNew == "")
        {
            // An empty custom id falls back to the enum's name, such as "DmgUp".
            buffIdNew = buffId.ToString();
        }
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        // The target must have a BuffController; this call does not check for one.
        var buffController = target.GetComponent<BuffController>();

        buffController.ReceiveBuff(new DamageModifierBuff(damageAttribute.Value, durationAttribute.Value, buffIcon, id: buffIdNew), owner);
    }
    public override void LoadAttributes(AttributeController attributeController)
    {
        durationAttribute = new AttributeValue(duration, 0f) + attributeController.GetAttribute("duration");
        // The damage factor scales only with level; no attribute is added to it, unlike duration.
        damageAttribute = new AttributeValue(damageFactor + (damageFactorLevel * attributeController.GetLevel()), 0f);
    }
}
