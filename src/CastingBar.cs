/*
 * A cast bar whose fill is set directly and which hides by fading once it reaches its idle end.
 * Both SetValue and Show raise OnShow whenever the bar becomes visible.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CastingBar : MonoBehaviour
{
    [SerializeField] private CanvasGroup barGroup;
    [SerializeField] private Image hpBar;
    [SerializeField] private float fadeDelay = .20f;
    [SerializeField] private bool inverseFade;

    public Action OnShow;
    
    public void SetValue(float value)
    {
        hpBar.fillAmount = value;

        // Stops a running fade so that it cannot hide a bar that is being shown.
        barGroup.DOKill();

        // Normally an empty bar (0) fades out; with inverseFade a full bar (1) does instead. The
        // test is exact float equality, so the value must reach that end exactly.
        if (value == (inverseFade ? 1 : 0))
        {
            barGroup.DOFade(0, fadeDelay);
        }
        else
        {
            barGroup.alpha = 1;
            OnShow?.Invoke();
        }
    }

    public void SetColor(Color color)
    {
        hpBar.color = color;
    }

    public void Show()
    {
        barGroup.DOKill();

        // Makes the bar fully visible at once, then fades it out over 2 seconds.
        barGroup.DOFade(0, 2f).From(1, true);
        
        OnShow?.Invoke();
    }
}
