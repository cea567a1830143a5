using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes a graphic bright and back, e.g. the Maw when a hero is dragged over it.
/// </summary>
public class BrightOnTrigger : MonoBehaviour
{
    private const float AnimationTime = 0.3f;

    [SerializeField] private Graphic target;
    [SerializeField] private Color brightColor = new Color(1.5f, 1.5f, 1.5f, 1f);

    private Color baseColor;
    private Sequence animationSequence;

    private void Awake()
    {
        if (!target) target = GetComponent<Graphic>();
        if (target) baseColor = target.color;
    }

    public void AnimateBright()
    {
        if (!target) return;

        animationSequence?.Kill();
        target.color = baseColor;
        animationSequence = DOTween.Sequence()
            .Append(target.DOColor(brightColor, AnimationTime / 2))
            .Append(target.DOColor(baseColor, AnimationTime / 2))
            .OnComplete(() => animationSequence = null);
    }
}
