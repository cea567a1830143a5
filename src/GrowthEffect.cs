/*
 * Tweens the target's graphics scale to its original size times growFactor, or divided by
 * growFactor when reverse is set. The tween runs over growthDuration with a bouncing ease, and
 * targets without a GraphicsContainer are skipped.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;


public class GrowthEffect : EffectBase
{
    [SerializeField] private bool reverse = false;
    [SerializeField] private float growFactor = 1.5f;
    [SerializeField] private float growthDuration = 0.2f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) { return; }

        GraphicsContainer graphicsContainer = target.GetComponent<GraphicsContainer>();
        if (!graphicsContainer) {  return; }

        // The goal comes from OriginalSize rather than the current scale, so growth does not
        // compound. With factor 1.5 and original scale 1, two grows both end at 1.5, and a reverse
        // goes to about 0.667 rather than back to 1.
        Vector3 destination = graphicsContainer.OriginalSize;

        if (reverse)
        {
            destination /= growFactor;
        }
        else
        {
            destination *= growFactor;
        }

        graphicsContainer.transform.DOScale(destination, growthDuration).SetEase(Ease.OutBounce);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
