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
    }

    /// <summary>
    /// Waits delay seconds, then fades out over fadeOutDuration divided by dieSpeed and destroys the
    /// object. A second call is ignored.
    /// </summary>
    public void Activate(float delay = 0f, float dieSpeed = 1f)
    {
        if (sequence != null) return;

        var images = GetComponentsInChildren<Image>(true);

        sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);

        var duration = fadeOutDuration / Mathf.Max(dieSpeed, 0.01f);
        if (images.Length == 0) sequence.AppendInterval(duration);

        for (var i = 0; i < images.Length; i++)
        {
            images[i].DOKill();
            var fade = images[i].DOFade(0f, duration);

            if (i == 0) sequence.Append(fade);
            else sequence.Join(fade);
        }

        sequence.AppendCallback(() => Destroy(gameObject));
    }
}
