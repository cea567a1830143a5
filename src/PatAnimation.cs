/*
 * Bobs a UI element and then removes it. Three loops move its anchored y to 25 units above and
 * then below the starting height. Particle emission then stops, and the element shrinks to zero
 * over a second before both it and root are destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class PatAnimation : MonoBehaviour
{
    [SerializeField] private GameObject root;
    [SerializeField] private ParticleSystem emmiter;
    [SerializeField] private RectTransform transf;

    // Start is called before the first frame update
    public void Start()
    {
        float inicialPos = transf.anchoredPosition.y;

        DOTween.Sequence()
            .Append(transf.DOAnchorPosY(inicialPos + 25, 0.5f))
            .Append(transf.DOAnchorPosY(inicialPos - 25, 0.5f))
            .SetLoops(3)
            .OnComplete(EndAnimation);
    }

    public void EndAnimation()
    {
        var emission = emmiter.emission;
        emission.rateOverTime = 0;

        DOTween.Sequence()
            .Append(transf.DOScale(new Vector3(0, 0, 0), 1f))
            .OnComplete(() =>
            {
                Destroy(transf.gameObject);
                Destroy(root);
            });
    }
}
