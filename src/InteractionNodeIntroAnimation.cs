/*
 * Slides the element in: its local X snaps to -9, then moves back to 0 over two seconds.
 */
using DG.Tweening;
using UnityEngine;

public class InteractionNodeIntroAnimation : MonoBehaviour
{
    private void Start()
    {
        var rectTransform = GetComponent<RectTransform>();

        DOTween.Sequence()
            .Append(rectTransform.DOLocalMoveX(-9, 0))
            .Append(rectTransform.DOLocalMoveX(0, 2));
    }
}
