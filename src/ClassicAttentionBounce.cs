using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class ClassicAttentionBounce : MonoBehaviour
{
    [SerializeField] private float growFactor = 1.15f;
    [SerializeField] private float growTime = 0.2f;
    [SerializeField] private float settleTime = 0.2f;
    [Tooltip("After Begin, before the first bounce")]
    [SerializeField] private float startDelay = 0.6f;
    [Tooltip("From the end of one bounce to the start of the next")]
    [SerializeField] private float interval = 1.6f;

    private RectTransform rect;
    private float restScale;
    private Vector2 restPosition;

    private bool running;
    private bool bouncing;
    private float nextBounce;
    private float bounceStart;

    private void Awake()
    {
        rect = (RectTransform)transform;
        // Uses only the x scale and applies it to all axes, so a non-uniform rest scale becomes
        // uniform once a bounce starts.
        restScale = rect.localScale.x;
    }

    public void Begin()
    {
        if (running || !isActiveAndEnabled)
            return;

        running = true;
        bouncing = false;
        // Position is captured on Begin, not in Awake, so layout has settled; moving the button
        // while running gets overwritten.
        restPosition = rect.anchoredPosition;
        // Unscaled time keeps the bounce going while the game is paused via timeScale.
        nextBounce = Time.unscaledTime + startDelay;
    }

    private void OnDisable()
    {
        // Mid-bounce: put the transform back where it belongs before being
        // disabled.
        if (bouncing)
            Apply(1f);

        bouncing = false;
        running = false;
    }

    private void Update()
    {
        if (!running)
            return;

        float now = Time.unscaledTime;

        if (IsFocused())
        {
            // Back to resting size the moment selection returns to this
            // button, with the grace window reset for the next departure.
            if (bouncing)
                Apply(1f);

            bouncing = false;
            nextBounce = now + interval;
            return;
        }

        if (!bouncing)
        {
            // While the tutorial runs, no new bounce starts, but one already started finishes.
            if (now < nextBounce || TutorialManager.IsRunning)
                return;

            bouncing = true;
            bounceStart = now;
        }

        float elapsed = now - bounceStart;

        if (elapsed < growTime)
        {
            // Grows from 1 to growFactor, for example 1.15 at 0.2 seconds with the defaults.
            Apply(DOVirtual.EasedValue(1f, growFactor, elapsed / growTime, Ease.OutQuad));
        }
        else if (elapsed < growTime + settleTime)
        {
            // Falls back to 1 with a bounce ease; with the defaults the whole bounce takes 0.4
            // seconds.
            Apply(DOVirtual.EasedValue(growFactor, 1f, (elapsed - growTime) / settleTime, Ease.OutBounce));
        }
        else
        {
            // Snaps to exactly 1 so the last eased frame's remainder is not left on the button.
            Apply(1f);
            bouncing = false;
            nextBounce = now + interval;
        }
    }

    private bool IsFocused()
    {
        return EventSystem.current &&
               EventSystem.current.currentSelectedGameObject == gameObject;
    }

    private void Apply(float factor)
    {
        rect.localScale = Vector3.one * (restScale * factor);

        // The rect grows up-and-out from its pivot; push it back down/in by
        // exactly the amount it grew above its resting spot so the TOP edge
        // stays anchored. Recomputed from restPosition every frame so nothing
        // drifts; at factor 1 the offset is zero and the button sits exactly
        // where it started.
        float shift = (factor - 1f) * restScale * rect.rect.height * (1f - rect.pivot.y);
        rect.anchoredPosition = restPosition - new Vector2(0f, shift);
    }
}
