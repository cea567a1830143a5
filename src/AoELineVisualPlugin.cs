/*
 * Animates the warning graphic for a line area: a fill bar grows over Duration, then a strike
 * flash plays, and the graphic fades out and destroys itself. The creator sets Duration before
 * Start, and Start builds a DOTween sequence from it. OnDestroy kills that sequence and any tweens
 * on the images so none keep running on a destroyed object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AoELineVisualPlugin : MonoBehaviour
{
    [SerializeField]
    private Image baseArea;
    [SerializeField]
    private Image fillArea;
    [SerializeField]
    private Image crackArea;
    [SerializeField]
    private Transform strikeTransform;
    [SerializeField]
    private Image strikeImage;
    [SerializeField]
    private bool detach = true;
    [SerializeField]
    private FadeAndDie fadeAndDie;
    /// <summary>
    /// Seconds for the fill to reach full; this must be assigned before Start runs.
    /// </summary>
    public float Duration;
    private AoELineEffect lineEffect;
    private Sequence sequence;

    private void Awake() => this.lineEffect = this.gameObject.GetComponentPlugged<AoELineEffect>();

    private void Start() => this.Anim(this.Duration);

    private void OnDestroy()
    {
        Sequence sequence = this.sequence;
        if (sequence != null)
            sequence.Kill(false);
        this.baseArea?.DOKill(false);
        this.fillArea?.DOKill(false);
        this.crackArea?.DOKill(false);
        this.strikeImage?.DOKill(false);
        Object.Destroy((Object) this.gameObject);
    }

    public void Anim(float duration)
    {
        // Detaching keeps the graphic in place and alive when its parent area is destroyed.
        if (this.detach)
            this.transform.SetParent((Transform) null);
        this.sequence = DOTween.Sequence();
        this.sequence.Append(this.fillArea.DOFillAmount(1f, duration).From(0.0f));
        // Runs once the fill completes. It detaches before the strike even when detach is false.
        this.sequence.AppendCallback((TweenCallback) (() =>
        {
            this.transform.SetParent((Transform) null);
            this.StrikeEffect();
        }));
        this.sequence.Append(this.fillArea.DOFade(0.0f, 0.5f));
        this.sequence.Join(this.baseArea.DOFade(0.0f, 0.5f));
        // Join runs this alongside the preceding fades, so the base grows to 1.3 times its size in
        // 0.2 seconds while fading.
        this.sequence.Join(this.baseArea.transform.DOScale(this.baseArea.transform.localScale * 1.3f, 0.2f));
        this.sequence.AppendInterval(0.5f);
        if ((bool) (Object) this.crackArea)
            this.sequence.Append(this.crackArea.DOFade(0.0f, 0.5f));
        // The object removes itself 1 second after the fill ends, or 1.5 seconds when a crack
        // image is set.
        this.sequence.AppendCallback((TweenCallback) (() => Object.Destroy((Object) this.gameObject)));
    }

    private void StrikeEffect()
    {
        if (!(bool) (Object) this.strikeTransform)
            return;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(this.strikeTransform.DOLocalRotate(Vector3.zero, 0.2f, RotateMode.Fast));
        sequence.Join(this.strikeImage.DOFade(1f, 0.075f));
        // The strike starts at 1.3 times its current scale and settles back in 0.1 seconds.
        // strikeImage must be set whenever strikeTransform is.
        sequence.Join(this.strikeTransform.DOScale(this.strikeTransform.localScale, 0.1f).From(this.strikeTransform.localScale * 1.3f));
        sequence.Append(this.strikeImage.DOFade(0.0f, 0.1f));
        sequence.Join(this.strikeTransform.DOScale(this.strikeTransform.localScale * 0.5f, 1f));
        if (!(bool) (Object) this.crackArea)
            return;
        sequence.Join(this.crackArea.DOFade(1f, 0.3f));
    }
}
