/*
 * Pulses a CanvasGroup for as long as the component is enabled: it fades to maxAlpha, fades to
 * minAlpha, waits delayAtMinAlpha seconds, then repeats. Each fade starts from the current alpha,
 * so the first fade begins from whatever alpha the group has when enabled.
 */
using System.Collections;
using UnityEngine;

public class CanvasGroupFadeFx : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private float fadeDuration = 1f;

    [SerializeField]
    private float maxAlpha = 1f;

    [SerializeField]
    private float minAlpha = 0f;

    [SerializeField]
    private float delayAtMinAlpha = 1f;

    private void OnEnable()
    {
        // Stops any loop that may still be running, so enabling again does not start a second one.
        StopAllCoroutines();
        StartCoroutine(FadeLoop());
    }

    private IEnumerator FadeLoop()
    {
        while (true)
        {
            // Fade para 1
            yield return StartCoroutine(FadeCanvasGroup(canvasGroup, maxAlpha, fadeDuration));

            // Fade para 0
            yield return StartCoroutine(FadeCanvasGroup(canvasGroup, minAlpha, fadeDuration));

            // Delay em 0
            yield return new WaitForSeconds(delayAtMinAlpha);
        }
    }

    private IEnumerator FadeCanvasGroup(CanvasGroup canvas, float targetAlpha, float duration)
    {
        if (canvas == null) yield break;

        float startAlpha = canvas.alpha;
        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            // Example: with a duration of 1 and frames of 0.25 s, alpha moves 25%, 50%, 75% and
            // then 100% of the way. A duration of zero or less skips the loop, and the final
            // assignment sets the target at once.
            canvas.alpha = Mathf.Lerp(startAlpha, targetAlpha, time / duration);
            yield return null;
        }

        canvas.alpha = targetAlpha;
    }
}
