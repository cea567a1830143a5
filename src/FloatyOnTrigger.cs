/*
 * Bobs the object up 0.05 units and back down in an endless DOTween loop until StopAnimation kills
 * the sequence.
 */
using DG.Tweening;

using UnityEngine;

public class FloatyOnTrigger : MonoBehaviour
{
    private Transform startPoint;

    private Sequence mySequence;

    public void StartAnimation()
    {
        startPoint = transform;
        float startPos = transform.position.y;

        mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOMoveY((startPos + 0.05f), (0.7f))).Append(transform.DOMoveY(startPos, 0.7f));

        mySequence.SetLoops(-1);
        mySequence.Play();
    }

    public void StopAnimation()
    {
        // The looping sequence is killed here.
        mySequence?.Kill();
        // StopAnimation needs StartAnimation to have run first, since startPoint is only assigned
        // there.
        transform.DOMoveY(startPoint.position.y, 0.01f);
    }
}
