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

        sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);

        var duration = fadeOutDuration / Mathf.Max(dieSpeed, 0.01f);
        if (Renderers.Length == 0) sequence.AppendInterval(duration);

        for (var i = 0; i < Renderers.Length; i++)
        {
            Renderers[i].DOKill();
            var fade = Renderers[i].DOFade(0f, duration);

            // The first fade starts after the delay; the others run alongside it.
            if (i == 0) sequence.Append(fade);
            else sequence.Join(fade);
        }

        sequence.AppendCallback(() => Destroy(gameObject));
    }
}
