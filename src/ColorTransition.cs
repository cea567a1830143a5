/*
 * Cycles a UI Graphic's color through the colors array with chained DOTween tweens. Start checks
 * the setup first. Each finished tween then advances currentColorIndex and, when loop is set,
 * starts the next tween.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ColorTransition : MonoBehaviour
{
    [Header("Color Transition Settings")]
    public Graphic targetGraphic;
    public Color[] colors;
    public float transitionDuration = 1f;
    public float delayBetweenTransitions = 0.5f;
    public bool loop = true;

    private int currentColorIndex = 0;

    private void Start()
    {
        if (targetGraphic == null)
        {
            Debug.LogError("O componente Graphic (Image, Text, etc.) não foi atribuído!");
            return;
        }

        // With fewer than two colors there is nothing to transition between, so the component
        // stays idle.
        if (colors == null || colors.Length < 2)
        {
            Debug.LogError("Insira pelo menos duas cores na lista para a transição!");
            return;
        }

        StartColorTransition();
        targetGraphic.color = colors[0];
    }

    void StartColorTransition()
    {
        // Wraps around the array: with three colors and index 2, the next index is (2 + 1) % 3 =
        // 0.
        int nextColorIndex = (currentColorIndex + 1) % colors.Length;

        targetGraphic.DOColor(colors[nextColorIndex], transitionDuration)
            .SetEase(Ease.Linear)
            .SetDelay(delayBetweenTransitions)
            .OnComplete(() =>
            {
                currentColorIndex = nextColorIndex;
                if (loop)
                {
                    StartColorTransition();
                }
            });
    }
}
