using DG.Tweening;
using UnityEngine;

/// <summary>
/// Tints the sprites under this object, then fades them out and destroys the GameObject.
/// </summary>
public class FadeAndDie : MonoBehaviour
{
    [SerializeField] private float fadeInDuration = 0.25f;
    [SerializeField] private float fadeOutDuration = 0.5f;

    private SpriteRenderer[] renderers;
    private Sequence sequence;

    private SpriteRenderer[] Renderers => renderers ??= GetComponentsInChildren<SpriteRenderer>(true);

    private void OnDestroy()
    {
        sequence?.Kill();

        foreach (var spriteRenderer in Renderers)
        {
            if (spriteRenderer) spriteRenderer.DOKill();
        }
    }

    /// <summary>
    /// With fadeIn the sprites appear from transparent to the colour's alpha.
    /// </summary>
    public void SetUp(Color color, bool fadeIn = true)
    {
        foreach (var spriteRenderer in Renderers)
        {
            spriteRenderer.DOKill();
            spriteRenderer.color = color;

            if (fadeIn)
            {
                spriteRenderer.DOFade(color.a, fadeInDuration).From(0f);
            }
        }
    }

    /// <summary>
    /// Waits delay seconds, then fades out over fadeOutDuration divided by dieSpeed and destroys the
    /// object. A second call is ignored.
    /// </summary>
    public void Activate(float delay = 0f, float dieSpeed = 1f)
    {
        if (sequence != null) return;

        var duration = fadeOutDuration / Mathf.Max(dieSpeed, 0.01f);

        sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);
        // The fades start only after the delay, so they begin from the alpha shown at that moment.
        sequence.AppendCallback(() =>
        {
            foreach (var spriteRenderer in Renderers)
            {
                spriteRenderer.DOKill();
                spriteRenderer.DOFade(0f, duration);
            }
        });
        sequence.AppendInterval(duration);
        sequence.AppendCallback(() => Destroy(gameObject));
    }
}
