/*
 * Grants a short cooldown-reduction buff. LoadAttributes precomputes the buff value from the
 * owner's stats, and each Activate gives the target's BuffController a new half-second buff that
 * carries that value.
 */
using UnityEngine;

public class ArtificerHasteEffect : EffectBase
{
    [SerializeField] private Sprite buffSprite;
    [SerializeField] private float baseHaste = 30f;
    private AttributeValue loadedValue;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;
        BuffController buffController = target.GetComponent<BuffController>();
        if (!buffController) return;

        GenericAttributeBuff genericAttributeBuff = new()
        {
            AttributeKey = "cdr",
            Id = "ArtificerHaste",
            AttributeValue = loadedValue,
            Duration = 0.5f,
            Sprite = buffSprite
        };

        buffController.ReceiveBuff(genericAttributeBuff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Adds the owner's current "cdr" attribute to a base haste of 30 by default.
        // LoadAttributes must run before Activate, or the buff carries loadedValue's default.
        loadedValue = new AttributeValue(0, baseHaste) + attributeController.GetAttribute("cdr");
    }
}
