/*
 * Shows a single achievement unlock popup. SetupAchievementNotification fills in the icons and the
 * localized title and subtitle. Start plays a squash, pop, hold and collapse scale sequence and
 * destroys the object at the end. On destruction the popup removes its achievement from
 * AchievementManager's queue, which lets the manager's coroutine show the next one.
 */
using System;
using DG.Tweening;
using Lean.Localization;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementNotification : MonoBehaviour
{
    [Range(0,1),SerializeField] float sfxVolume = 1;
    [SerializeField] private Image iconL;
    [SerializeField] private Image iconR;
    [SerializeField] private Canvas canvas;
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text subTitle;
    [SerializeField] private AudioClip sfx;
    private AchievementData achievementData;

    void Start()
    {
        canvas.worldCamera = Camera.main;
        // The child's current x scale is captured, so its tweens are multiples of the scale it
        // started with.
        var textProperLayout = GetComponentInChildren<RectTransform>();
        var scale = textProperLayout.localScale.x;
        // Timing is 0.1s squash, 0.3s overshoot, 4s hold and 0.5s collapse, so an undismissed
        // popup lives about 4.9 seconds.
        DOTween.Sequence()
            .Append(transform.DOScale(new Vector3(0.8f,0.8f,0.8f),.1f))
            .Join(textProperLayout.DOScale(new Vector3(0.8f*scale,1f*scale,0.8f*scale),.1f))
            .Append(transform.DOScale(new Vector3(1.1f,1.2f,0),.3f))
            .Join(textProperLayout.DOScale(new Vector3(1.1f*scale,1f*scale,0),.3f))
            .Append(transform.DOScale(new Vector3(1,1,0),4))
            .Join(textProperLayout.DOScale(new Vector3(1f*scale,1f*scale,0),4))
            .Append(transform.DOScale(new Vector3(0.8f,0,0),.5f))
            .Join(textProperLayout.DOScale(new Vector3(0.8f*scale,1f*scale,0),.5f))
            .OnComplete(() => Destroy(gameObject));

        if (sfx)
        {
            // Volume is the inspector value multiplied by the global effect volume.
            Audio.SoundManager.Play(sfx, sfxVolume * AudioVolumes.EffectVolume);
        }
    }

    

    private void OnDestroy()
    {
        // Needed for the queue to advance, because the manager's coroutine keeps showing element 0
        // until it is removed.
        AchievementManager.RemoveNotification(achievementData);
    }

    public void SetupAchievementNotification(AchievementData ach)
    {
        achievementData = ach;
        iconL.sprite = ach.Icon;   
        iconR.sprite = ach.Icon;
        var localization = LeanLocalization.GetTranslationText("achTitle_" + ach.Name);
        title.text = localization;
        localization = LeanLocalization.GetTranslationText("achUnlock_" + ach.Name);
        subTitle.text = localization;
    }

    /// <summary>
    /// Stops tweens targeting the transform and plays only the final 0.5s collapse. Destruction
    /// then advances the queue as usual.
    /// </summary>
    public void TryDismiss()
    {
        transform.DOKill();
        var textProperLayout = GetComponentInChildren<RectTransform>();
        var scale = textProperLayout.localScale.x;
        DOTween.Sequence()
            .Append(transform.DOScale(new Vector3(0.8f,0,0),.5f))
            .Join(textProperLayout.DOScale(new Vector3(0.8f*scale,1f*scale,0),.5f))
            .OnComplete(() => Destroy(gameObject));
    }
}
