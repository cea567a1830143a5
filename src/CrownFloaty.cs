/*
 * Bobs a UI element up and down forever with a DOTween sequence. It rises 5 units over 0.7
 * seconds, then returns over 0.7 seconds. The sequence is killed when the object is destroyed.
 */
using UnityEngine;
using DG.Tweening;


public class CrownFloaty : MonoBehaviour
{
    Sequence mySequence;


    void Start()
    {
        var rect = GetComponent<RectTransform>();
        if (rect == null)
        {
            enabled = false;
            return;
        }

        // The bob is relative to the starting height, so the element keeps its layout position.
        float yOrigin = rect.anchoredPosition.y;

        mySequence = DOTween.Sequence();

        mySequence
            .Append(rect.DOAnchorPosY(yOrigin + 5f, 0.7f).SetEase(Ease.InOutSine))
            .Append(rect.DOAnchorPosY(yOrigin, 0.7f).SetEase(Ease.InOutSine))
            .SetLoops(-1, LoopType.Restart); 
    }

    void OnDestroy()
    {
        // Stops the infinite tween so it does not keep animating a destroyed RectTransform.
        if (mySequence != null && mySequence.IsActive())
            mySequence.Kill();
    }
}
