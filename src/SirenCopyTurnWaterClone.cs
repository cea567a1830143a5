/*
 * Mirrors the target horizontally by negating its x scale when the chosen side is -1.
 */
using UnityEngine;

public class SirenCopyTurnWaterClone : EffectBase
{
    [Range(-1, 1)][SerializeField]
    private int forceSide;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // forceSide 1 never flips, -1 always flips, and 0 uses the owner's looking side, so it
        // needs an owner.
        if (forceSide == 1 || !target || (!owner && forceSide == 0))
            return;

        float side = forceSide == 0 ? owner.GetComponent<GraphicsContainer>().GetLookingSide() : forceSide;

        if (side != -1f)
            return;
        

        var scale = target.transform.localScale;
        // The flip is relative, so two flipping activations restore the original scale.
        scale.x *= -1f;
        target.transform.localScale = scale;
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
