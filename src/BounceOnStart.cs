/*
 * Plays a one-off bounce when the object spawns. A DOTween sequence scales this transform
 * uniformly to growFactor over 0.5 s, then back to the container's x scale with an OutBounce ease,
 * and finally removes only this component.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Makes the  object Bounce
/// </summary>
public class BounceOnStart : MonoBehaviour
{
    [SerializeField]
    private Transform container;

    [SerializeField]
    private float growFactor = 1.15f;

    private float commonScale;
    private float largeScale;

    void Start()
    {
        // The end scale comes from the container's x scale, not from this object's own starting
        // scale.
        float originalContainerSize = container.localScale.x;
        commonScale = transform.localScale.x;
        largeScale = commonScale * (growFactor);

        DOTween.Sequence()
            .Append(transform.DOScale(growFactor, 0.5f))
            .Append(transform.DOScale(originalContainerSize, 0.5f).SetEase(Ease.OutBounce))
            .OnComplete(() => { Destroy(this); }
        );
    }
}
