/*
 * Effect that gives its entity a cooldown-reduction ("cdr") buff. The buff grows by hasteStack
 * each time the entity takes positive flat or percent damage, or each time the effect is activated
 * on a non-null target, until it reaches hasteCap. The Health hooks are added as (-9, handler)
 * pairs in OnEnable and removed with the same pairs in OnDisable. The buff itself is created and
 * registered only in Start.
 */
using UnityEngine;

public class DuelHotHandsVariant : EffectBase
{
    [SerializeField]
    private float hasteStack = 5f;
    [SerializeField]
    private float hasteCap = 500f;
    [SerializeField]
    private Sprite buffIcon;

    private EntityController entity;
    private Health health;
    private BuffController buffController;
    
    private GenericAttributeBuff genericAttributeBuff;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        health = entity.GetComponent<Health>();
        buffController = entity.GetComponent<BuffController>();
    }

    private void Start()
    {
        genericAttributeBuff = new GenericAttributeBuff
        {
            Id = "HotHandsDuel",
            Sprite = buffIcon,
            AttributeKey = "cdr",
            ShowNumber = true
        };

        buffController.ReceiveBuff(genericAttributeBuff, entity);
    }

    private void OnEnable()
    {
        health.OnBeforeDamageDealt += (-9, OnTakeDamage);
        health.OnBeforeDamagePercentDealt += (-9, OnTakeDamage);
    }

    private void OnDisable()
    {
        health.OnBeforeDamageDealt -= (-9, OnTakeDamage);
        health.OnBeforeDamagePercentDealt -= (-9, OnTakeDamage);
    }

    /// <summary>
    /// Returns the payload untouched, so the incoming damage is not changed. Only a hit with Value
    /// above 0 adds haste.
    /// </summary>
    private DamagePayload OnTakeDamage(DamagePayload payload)
    {
        if (payload.Value > 0f)
        {
            IncreaseHaste();
        }

        return payload;
    }

    private void IncreaseHaste()
    {
        // OnEnable runs before Start, so damage can arrive before the buff exists; such hits are
        // dropped.
        if (genericAttributeBuff == null)
        {
            return;
        }

        float baseValue = genericAttributeBuff.AttributeValue.Mult;
        // The cap is checked before adding, so the value can pass it once. With 5 and 500 it stops
        // exactly at 500; with a stack of 30 it would go 480 → 510 and then stop.
        if (baseValue >= hasteCap)
        {
            return;
        }

        genericAttributeBuff.ChangeAttribute(new AttributeValue(0f, baseValue + hasteStack));
    }
    
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (target != null)
        {
            IncreaseHaste();
        }
    }

    /// <summary>
    /// Reads no attributes; both amounts come from the serialized fields.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
