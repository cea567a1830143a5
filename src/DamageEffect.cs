/*
 * Applies a flat damage amount to the target's Health and passes the damage actually dealt to an
 * optional OnDamageController on the same object. The amount starts as Damage. LoadAttributes
 * recomputes it from the owner's level and the "dmg" attribute, and SetAbsoluteDamage replaces it
 * outright.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class DamageEffect : EffectBase
{
    [SerializeField] [FormerlySerializedAs("damage")] public float Damage;
    [SerializeField] [FormerlySerializedAs("damagePerLevel")] public float DamagePerLevel;

    AttributeValue damageAttribute;
    OnDamageController onDamageController;

    void Awake()
    {
        // Every instance except one named "OxygenDamage" prints a deprecation notice on load.
        if (gameObject.name != "OxygenDamage")
        {
            print("DEPRECATED DAMAGE AT: " + gameObject.name + " - " + gameObject.transform.root.gameObject.name);
        }

        damageAttribute = new AttributeValue(Damage, 0f);
        onDamageController = gameObject.GetComponentPlugged<OnDamageController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        var health = target.GetComponent<Health>();

        if (!health) return;

        // The controller receives the payload returned by TakeDamage, so it reports what Health
        // actually applied, not the requested amount.
        var resultPayload = health.TakeDamage(new DamagePayload(damageAttribute.Value, owner));

        if (onDamageController)
        {
            onDamageController.DamageCaused(resultPayload.Value);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // For example, Damage 10, DamagePerLevel 2 and level 3 give a base of 16, which is then
        // combined with the "dmg" attribute.
        damageAttribute = new AttributeValue(Damage + (attributeController.GetLevel() * DamagePerLevel), 0f) + attributeController.GetAttribute("dmg");
    }

    public void SetAbsoluteDamage(float damage)
    {
        damageAttribute = new AttributeValue(damage, 0f);
    }
}
