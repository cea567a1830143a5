/*
 * Moves the object back and forth along X with a DOTween sequence, started in Start when
 * forceStart is set, or by calling Animate. Each leg moves by range times startDirection and takes
 * speed seconds. With loop set, the move yoyos forever and flips startDirection after each leg;
 * without it, the root object is destroyed when the single move ends.
 */
using UnityEngine;
using DG.Tweening;

public class HorizontalMovementLoop : MonoBehaviour
{
    [SerializeField] public float startDirection = 1f;
    [SerializeField] public float range;
    [SerializeField] public float speed = 5f;
    [SerializeField] public Ease easeType = Ease.InOutSine;
    [SerializeField] public bool forceStart = false;
    [SerializeField] public bool loop = true;
    [SerializeField] public bool randomStartDirection;
    private Sequence mySequence;

    private void Start()
    {
        if (forceStart)
            Animate();
    }

    public void Animate()
    {
        // Range(0, 100) gives integers 0 to 99, so the direction flips on 50 out of 100 values.
        if (randomStartDirection && UnityEngine.Random.Range(0, 100) >= 50f)
            startDirection = -startDirection;

        // UI objects move their anchored position; other objects move their local position.
        var rectTransform = GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            mySequence = DOTween.Sequence();
            mySequence
                .Append(rectTransform.DOAnchorPosX(rectTransform.anchoredPosition.x + range * startDirection, speed))
                .SetEase(easeType)
                .SetLoops(loop ? -1 : 0, LoopType.Yoyo)
                .OnStepComplete(loop ? Loop : End);
            return;
        }

        mySequence = DOTween.Sequence();
        mySequence
            .Append(transform.DOLocalMoveX(transform.localPosition.x + range * startDirection, speed))
            .SetEase(easeType)
            .SetLoops(loop ? -1 : 0, LoopType.Yoyo)
            .OnStepComplete(loop ? Loop : End);
    }

    private void OnDestroy()
    {
        mySequence.Kill();
    }

    void Loop()
    {
        startDirection = -startDirection;
    }

    void End()
    {
        Destroy(transform.root.gameObject);
        mySequence.Kill();
    }
}
