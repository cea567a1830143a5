/*
 * Slides a tip panel in and out as the sun clock's time changes, showing a random localized tip
 * each time it enters. Awake stores the panel's starting X so MoveOut can return there. The
 * handler is attached only while the component is enabled.
 */
using DG.Tweening;
using Lean.Localization;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SunClockTips : MonoBehaviour
{
    [SerializeField]
    private RectTransform rect;
    [SerializeField]
    private TMP_Text tipText;
    [SerializeField]
    private float animationBaseDuration = 1f;
    [SerializeField]
    private List<string> tipStringKeys = new List<string>();
    private float originalX;
    private int oldIndex;

    private void Awake() => this.originalX = this.rect.anchoredPosition.x;

    private void OnEnable() => SunClockManager.Instance.OnSunTimeChange += new System.Action<int>(this.Activation);

    private void OnDisable() => SunClockManager.Instance.OnSunTimeChange -= new System.Action<int>(this.Activation);

    /// <summary>
    /// In duel mode the panel hides on time 2 and shows on 1; in other modes it hides on 0 and
    /// shows on 3. Any other time leaves the panel as it is.
    /// </summary>
    private void Activation(int time)
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            if (time == 2)
            {
                this.MoveOut();
            }
            else
            {
                if (time != 1)
                    return;
                this.MoveToPos();
            }
        }
        else if (time == 0)
        {
            this.MoveOut();
        }
        else
        {
            if (time != 3)
                return;
            this.MoveToPos();
        }
    }

    private void MoveToPos()
    {
        (string, int) valueTuple = this.tipStringKeys.Select((value, index) => (value, index)).Where((x, i) => i != this.oldIndex).ToList().Random();
        this.oldIndex = valueTuple.Item2;
        this.tipText.text = LeanLocalization.GetTranslationText(valueTuple.Item1);
        // Slides to X 0 while the text fades in from fully transparent, both over
        // animationBaseDuration.
        this.rect.DOAnchorPosX(0.0f, this.animationBaseDuration);
        this.tipText.DOFade(1f, this.animationBaseDuration).From(0.0f);
    }

    private void MoveOut()
    {
        this.rect.DOAnchorPosX(this.originalX, this.animationBaseDuration);
        this.tipText.DOFade(0.0f, this.animationBaseDuration);
    }
}
