/*
 * Plays a one-shot pulse: the object scales up by growFactor over half of AnimationTime, then
 * bounces back to its base scale over the other half. A running pulse blocks new ones unless
 * forced, and the sequence reference is cleared when the pulse finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BounceOnTrigger : MonoBehaviour
{
    private const float AnimationTime = 0.4f;
    [SerializeField] private float growFactor = 1.15f;

    [SerializeField] private Transform container;
    [SerializeField] private bool playOnEnable;

    private float commonScale;
    private float largeScale;
    private Sequence animationSequence;


    private void OnEnable()
    {
        // The scale is read again on every enable, except mid-bounce, where the current scale is
        // not the base one.
        if (animationSequence == null)
        {
            commonScale = transform.localScale.x;
            largeScale = commonScale * growFactor;
        }
        if (playOnEnable)
        {
            AnimateBounce();
        }
    }

    public void AnimateBounce(bool _force = false)
    {
        // Does nothing at all while the tutorial runs, even when forced.
        if(TutorialManager.IsRunning) return;
        
        // A new pulse starts only when none is running, or when _force is set, in which case the
        // running pulse is killed first.
        if ((animationSequence == null) | _force)
        {
            AnimationKill();

            animationSequence = DOTween.Sequence();

            animationSequence
                .Append(transform.DOScale(largeScale, AnimationTime / 2))
                .Append(transform.DOScale(commonScale, AnimationTime / 2).SetEase(Ease.OutBounce))
                .OnComplete(AnimationKill);
        }

        // If a pulse is already running and not forced, this only calls Play on it again.
        animationSequence?.Play();
    }

    private void AnimationKill()
    {
        animationSequence?.Kill();

        animationSequence = null;
    }

    private void OnDestroy()
    {
        AnimationKill();
    }
}
