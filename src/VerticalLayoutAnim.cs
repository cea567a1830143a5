/*
 * Slides a vertical layout's children in from the left by easing its left padding from offset to
 * zero with an overshoot. ResetAnim sets the starting padding and the delay. Update waits out the
 * delay, then eases the padding until duration has passed, so calling ResetAnim again replays the
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalLayoutAnim : MonoBehaviour
{
    public VerticalLayoutGroup layoutGroup;
    public float offset = -300f; // Strong movement when hidden
    public float duration = 1.2f;
    public float initialDelay = 0.3f; // Wait before animating
    public float overshootStrength = 2f; // Higher = stronger bounce

    private float elapsedTime = 0f;
    private float delayTime;

    void Start()
    {
        layoutGroup = GetComponent<VerticalLayoutGroup>();
        ResetAnim();
    }

    void Update()
    {
        if (delayTime > 0f)
        {
            delayTime -= Time.deltaTime;
            return; // Wait until delay is finished
        }

        if (elapsedTime >= duration) return;

        elapsedTime += Time.deltaTime;
        float t = Mathf.Clamp01(elapsedTime / duration);
        float eased = EaseOutBack(t, overshootStrength);

        // LerpUnclamped keeps eased values above 1, which lets the padding overshoot zero.
        layoutGroup.padding.left = Mathf.RoundToInt(Mathf.LerpUnclamped(offset, 0f, eased));
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
    }

    /// <summary>
    /// With strength 2, c3 is 3: x=0 gives 0, x=1 gives 1, and x=0.8 gives 1 - 0.024 + 0.08 =
    /// 1.056, so padding that starts at -300 peaks near 17 before settling at 0.
    /// </summary>
    float EaseOutBack(float x, float strength)
    {
        // Stronger Overshoot Formula
        float c1 = strength;
        float c3 = c1 + 1;

        return 1f + c3 * Mathf.Pow(x - 1f, 3f) + c1 * Mathf.Pow(x - 1f, 2f);
    }

    public void ResetAnim()
    {
        elapsedTime = 0f;
        delayTime = initialDelay;

        if (layoutGroup != null)
        {
            layoutGroup.padding.left = Mathf.RoundToInt(offset);
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
        }
    }
}
