using System.Collections.Generic;
using UnityEngine;

public class SelfTargetSkill : BaseSkill
{
    /// <summary>
    /// Effects keep loaded attributes in their own fields, so shared effect assets would leak
    /// values between skills.
    /// </summary>
    [SerializeField] List<EffectBase> effects; // Put here a copy of the effects!! So attributes are isolated
    [SerializeField] AttributeValue recovery = new AttributeValue(1, 0);
    AttributeController attributeController;
    EntityController entity;
    GraphicsContainer graphicsContainer;
    float timer;

    void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public override bool TrySkill(out float cooldown)
    {
        // Without an attribute controller the cooldown is zero.
        cooldown =
            attributeController ?
            attributeController.CalculateCooldown(recovery)
            : 0f;

        foreach (var effect in effects)
        {
            // When a controller exists, attributes are reloaded before every activation so level changes apply at once.
            if (attributeController)
                effect.LoadAttributes(attributeController);
            // The user is both target and owner of each effect.
            effect.Activate(entity, entity, gameObject);
        }

        OnSkillActivated?.Invoke();
        // Always succeeds; there is no condition that refuses the skill.
        return true;
    }
}
