/*
 * Swaps the renderer's sprite when the owl enters its second phase.
 */
using UnityEngine;

public class OwlSwapSprite : MonoBehaviour
{
    [SerializeField] private Sprite newSprite;
    [SerializeField] private OwlMovement owlMovement;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        owlMovement.OnSecondPhaseEnter += OnSecondPhaseEnter;

        // Applies the swap at once when enabled after phase two has started, because the owl
        // raises that event only once.
        if (owlMovement.SecondPhaseFlag)
            OnSecondPhaseEnter();
    }

    private void OnDisable()
    {
        owlMovement.OnSecondPhaseEnter -= OnSecondPhaseEnter;
    }

    private void OnSecondPhaseEnter()
    {
        spriteRenderer.sprite = newSprite;
    }
}
