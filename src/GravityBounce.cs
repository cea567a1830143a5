/*
 * Drops a UI element onto a target anchored Y with a bouncing ease. Start lifts the object by
 * heightAbove, waits delay seconds and then bounces it. With DoOnEnable set, OnEnable also
 * triggers the bounce each time the object is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening; // Biblioteca DOTween

public class GravityBounce : MonoBehaviour
{
    [Header("Bounce Settings")]
    public float targetY = 0f;
    RectTransform rectTransform;
    public float heightAbove;
    public float delay;
    public float gravityDuration = 1f;
    Vector3 startPos;
    public bool DoOnEnable = false;

    void Awake()
    {
        startPos = gameObject.transform.position;
        rectTransform = GetComponent<RectTransform>();
    }
    void OnEnable()
    {
        // On first enable this runs before Start; rectTransform is already set in Awake.
        if (DoOnEnable)
            SimulateBounce();
    }
    IEnumerator Start()
    {
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            Debug.LogError("Este objeto precisa ser filho de um RectTransform!");
            yield break;
        }
        // Lifting the object first gives the bounce a height to fall from down to targetY.
        transform.localPosition += new Vector3(0, heightAbove);

        yield return new WaitForSeconds(delay);
        SimulateBounce();
    }

    void SimulateBounce()
    {
        Sequence bounceSequence = DOTween.Sequence();
        // Tweens only the anchored Y, over gravityDuration, with an OutBounce ease.
        bounceSequence.Append(
            rectTransform.DOAnchorPosY(targetY, gravityDuration)
            .SetEase(Ease.OutBounce)
        );
    }
}
