using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Aura that gives each affected hero scale percent of the cyclops's "cyclopAuraInt" as "ap", and
/// keeps that amount in step as it changes.
/// </summary>
public class CyclopsDenseAura : EffectBase
{
    // The percentage of the ap attribute to give to affected heroes
    [SerializeField]
    private float scale = 25f;

    private AttributeController myAttributeController;
    private List<EntityController> alreadyAffected = new List<EntityController>();
    private AttributeValue loadedValue;
    private Health health;

    private void Awake()
    {
        myAttributeController = gameObject.GetComponentPlugged<AttributeController>();
        health = gameObject.GetComponentPlugged<Health>();
    }

    private void OnEnable()
    {
        myAttributeController.OnAttributeChange += OnAttributeChange;
        health.OnDiedEvent += OnDiedEvent;
    }

    private void OnDisable()
    {
        myAttributeController.OnAttributeChange -= OnAttributeChange;
        health.OnDiedEvent -= OnDiedEvent;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Each hero is buffed only once, however often the aura reaches them.
        if (!target || alreadyAffected.Contains(target))
        {
            return;
        }

        alreadyAffected.Add(target);

        if (target.TryGetComponent<AttributeController>(out var att))
        {
            // Initiate by giving the current amount of attack power in the Cyclops to the hero
            // Later updates are handled with OnAttributeChange
            att.AddAttributeValue("ap", new AttributeValue(loadedValue.Value * scale / 100, 0));
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {

    }

    private void OnAttributeChange(string attributeKey)
    {
        if (attributeKey != "cyclopAuraInt")
        {
            return;
        }

        UpdateValue(myAttributeController.GetAttribute("cyclopAuraInt"));
    }

    private void OnDiedEvent(Health health)
    {
        // On death the bonus is moved to zero, which takes it back from every hero.
        UpdateValue(new AttributeValue());
    }

    // Update the influence amount in all units by removing the previous values and adding the new ones  
    private void UpdateValue(AttributeValue newValue)
    {
        // Destroyed heroes compare equal to null in Unity and are dropped before the loop.
        alreadyAffected = alreadyAffected.Where(x => x != null).ToList();

        foreach (var entityController in alreadyAffected)
        {
            if (!entityController.TryGetComponent<AttributeController>(out var att))
            {
                continue;
            }

            // The old bonus is taken off before the new one is added. E.g. aura 8 to 12 at 25%
            // takes off 2 and adds 3.
            att.RemoveAttributeValue("ap", new AttributeValue(loadedValue.Value * scale / 100, 0));
            att.AddAttributeValue("ap", new AttributeValue(newValue.Value * scale / 100, 0));
        }

        this.loadedValue = newValue;
    }
}
