/*
 * Slides a UI banner from its authored X position in to X = 0 and back out, acting as a singleton
 * driven by Activate. The first call starts the slide in and a timer coroutine. Calls made while
 * the banner is shown only push the timer's end time later. When the timer expires, the banner
 * slides back out. Tween durations scale with the distance left, so a reversal partway through
 * keeps the same speed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BarrageFXEntrance : MonoBehaviour
{
    [SerializeField] private RectTransform rect;
    [SerializeField] private float animationBaseDuration = 1;
    [SerializeField] private Image barrageImage;

    /// <summary>
    /// Set by whichever instance ran Awake last. Callers check it to decide whether to spawn a new
    /// one.
    /// </summary>
    public static BarrageFXEntrance Instance = null;

    private float originalX = 0;
    private float clockTime = 0;
    /// <summary>
    /// True while the banner is hidden or sliding out. Activate uses it to choose between starting
    /// a new show and extending the current one.
    /// </summary>
    private bool gettingOut = true;

    private void Awake()
    {
        Instance = this;
        originalX = rect.anchoredPosition.x;
    }

    public void Activate(float duration)
    {
        if (gettingOut)
        {
            MoveToPos();
            gettingOut = false;
            StartCoroutine(Timer(duration));
        }
        else
        {
            var newTime = Time.time + duration;
            // Only ever extends the show. With 4 s left, a call with duration 2 keeps the current
            // end time.
            if (newTime > clockTime) clockTime = newTime;
        }
    }

    private IEnumerator Timer(float duration)
    {
        clockTime = Time.time + duration;
        while (Time.time < clockTime)
        {
            yield return null;
        }
        gettingOut = true;
        MoveOut();
    }

    private void MoveToPos()
    {
        float currentDistance = Mathf.Abs(originalX - rect.anchoredPosition.x);
        // The duration is the part of the path still to cover. With originalX 400 and the banner
        // at 100 (300 from home), a base of 1 gives 1 - 0.75 = 0.25 s.
        float currentDuration = animationBaseDuration - animationBaseDuration * currentDistance / originalX;
        // Stops any running slide first, so an unfinished move-out does not fight the move-in.
        rect.DOKill();
        rect.DOAnchorPosX(0, currentDuration);
    }

    private void MoveOut()
    {
        float currentDistance = Mathf.Abs(originalX - rect.anchoredPosition.x);
        float currentDuration = animationBaseDuration * currentDistance / originalX;
        rect.DOKill();
        rect.DOAnchorPosX(originalX, currentDuration);
    }

    public void SetSkin(Sprite sprite)
    {
        if (sprite == null)
        {
            return;
        }

        barrageImage.sprite = sprite;
    }
}
