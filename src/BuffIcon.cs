/*
 * A buff icon with a sprite, an optional counter, a scale jiggle and a repeating fade blink.
 * Coroutines cannot start on an inactive object, so a blink requested while inactive is only
 * recorded in blinkFlag, and OnEnable starts it later.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuffIcon : MonoBehaviour
{
    [SerializeField] private TMP_Text counter;
    [SerializeField] private Image image;
    [SerializeField] private RectTransform rectTransform;

    private bool blinkFlag;
    private Coroutine blinkRef;

    /// <summary>
    /// Coroutines also stop when the object is disabled, so this restarts a blink that was running
    /// before.
    /// </summary>
    private void OnEnable()
    {
        if (blinkFlag)
            blinkRef = StartCoroutine(Blink());
    }

    private void OnDestroy()
    {
        rectTransform.DOKill();
        image.DOKill();
    }

    public void SetUp(Sprite sprite, bool jiggleworthy = true)
    {
        image.sprite = sprite;
        
        if(jiggleworthy)
            Jiggle();
    }

    public void SetCounter(float count, bool jiggleworthy = true)
    {
        // Rounds down, so 2.7 shows 2 and -0.5 shows -1.
        SetCounter(Mathf.FloorToInt(count), jiggleworthy);
    }
    
    public void SetCounter(int count, bool jiggleworthy = true)
    {
        if (counter)
        {
            counter.gameObject.SetActive(true);
            counter.text = count.ToString();
        }

        if(jiggleworthy)
            Jiggle();
    }

    /// <summary>
    /// Hides the Counter on Icon.
    /// </summary>
    public void HideCounter()
    {
        if (counter)
            counter.gameObject.SetActive(false);
    }

    public void StartBlinking()
    {
        // A second call while already blinking does nothing, so no duplicate coroutine is started.
        if (blinkFlag) return;

        if (!gameObject.activeInHierarchy)
        {
            blinkFlag = true;
            return;
        }

        blinkRef = StartCoroutine(Blink());

        blinkFlag = true;
    }

    public void StopBlinking()
    {
        blinkFlag = false;

        if (blinkRef != null)
        {
            StopCoroutine(blinkRef);
            blinkRef = null;
        }

        // Kills any fade in progress and returns the image to full opacity over 0.1 seconds.
        image.DOKill();
        image.DOFade(1, .1f);
    }

    private void Jiggle()
    {
        if (!rectTransform) return;

        // Jumps to 0.3 scale at once, then eases with a bounce to 0.2 over 0.3 seconds.
        rectTransform.DOScale(Vector3.one * .2f, .3f).From(Vector3.one * .3f, true)
            .SetEase(Ease.OutBounce);
    }

    private IEnumerator Blink()
    {
        while (true)
        {
            // Each 0.5-second cycle first snaps the image back to full alpha, then fades it to
            // 0.1.
            image.DOFade(.1f, .5f).From(1, true);
            yield return new WaitForSeconds(.5f);
        }
    }
}
