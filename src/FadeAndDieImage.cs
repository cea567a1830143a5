using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the UI images under this object out, then destroys the GameObject.
/// </summary>
public class FadeAndDieImage : MonoBehaviour
{
    [SerializeField] private float fadeOutDuration = 0.5f;

    private Sequence sequence;

    private void OnDestroy()
    {
        sequence?.Kill();

        foreach (var image in GetComponentsInChildren<Image>(true))
        {
            image.DOKill();
        }
    }

    /// <summary>
    /// Waits delay seconds, then fades out over fadeOutDuration divided by dieSpeed and destroys the
    /// object. A second call is ignored.
    /// </summary>
    public void Activate(float delay = 0f, float dieSpeed = 1f)
    {
        if (sequence != null) return;

        var images = GetComponentsInChildren<Image>(true);

        var duration = fadeOutDuration / Mathf.Max(dieSpeed, 0.01f);

        sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);
        // The fades start only after the delay, so they begin from the alpha shown at that moment.
        sequence.AppendCallback(() =>
        {
            foreach (var image in images)
            {
                image.DOKill();
                image.DOFade(0f, duration);
            }
        });
        sequence.AppendInterval(duration);
        sequence.AppendCallback(() => Destroy(gameObject));
    }
}
