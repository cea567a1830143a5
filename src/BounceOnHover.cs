/*
 * Gives a UI element a bouncing grow animation on hover or selection, and shrinks it back on exit
 * or deselect. Pointer enter also makes the parent Selectable the EventSystem selection, so mouse
 * and keyboard or gamepad share one highlighted element. The hover sound plays only when the
 * highlight moves to a different element and the application has focus.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Audio;

public class BounceOnHover : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler,
    IPointerExitHandler
{
    private const float AnimationTime = 0.25f;
    [SerializeField] private float growFactor = 1.2f;
    [SerializeField] private AudioClip hoverSound;

    private bool focusAplication = true;

    /// <summary>
    /// Static, so it is shared by every instance; re-activating the same element plays no sound a
    /// second time.
    /// </summary>
    private static BounceOnHover LastSelected;

    private float commonScale;
    private float largeScale;
    public bool disabled = false;

    private Sequence bounceSequence;

    private void OnApplicationFocus(bool hasFocus)
    {
        focusAplication = hasFocus;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (disabled) return;

        eventData.selectedObject = this.gameObject;

        // GetComponentInParent also checks this object itself. Selecting it raises OnSelect, which
        // can call Activate again; the Kill in Activate restarts the animation cleanly.
        EventSystem.current.SetSelectedGameObject(gameObject.GetComponentInParent<Selectable>().gameObject);

        Activate();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (disabled) return;

        Deactivate();
    }

    public void ResetScale()
    {
        transform.localScale = new Vector3(commonScale, commonScale, commonScale);
    }

    private void Awake()
    {
        // The base scale is taken from the x axis at Awake and later applied to all three axes.
        commonScale = transform.localScale.x;
        largeScale = commonScale * growFactor;
    }

    private void OnDestroy()
    {
        bounceSequence?.Kill();
    }

    public void Disable()
    {
        bounceSequence?.Kill();

        // Only the pointer handlers check this flag, so OnSelect and OnDeselect still animate a
        // disabled element.
        disabled = true;
    }

    public void OnSelect(BaseEventData eventData)
    {
        Activate();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Deactivate();
    }

    private void Activate()
    {
        bounceSequence?.Kill();

        bounceSequence = DOTween.Sequence();
        // Starting From the current x lets an interrupted shrink grow again from its mid size.
        // SetUpdate(true) uses unscaled time, so the animation still plays when Time.timeScale is
        // 0.
        bounceSequence.Append(transform.DOScale(largeScale, .25f)
            .From(transform.localScale.x)
            .SetEase(Ease.OutBounce).SetUpdate(true));


        if (hoverSound && focusAplication && LastSelected != this)
        {
            LastSelected = this;
            SoundManager.Play(hoverSound, AudioVolumes.ShopVolume);
        }
    }

    private void Deactivate()
    {
        bounceSequence?.Kill();

        bounceSequence = DOTween.Sequence();
        // The shrink takes 0.5 seconds, twice as long as the grow.
        bounceSequence.Append(transform.DOScale(commonScale, .5f)
            .From(transform.localScale.x)
            .SetEase(Ease.OutBounce).SetUpdate(true));
    }

    /// <summary>
    /// Manual Override to Activate Hover Animation
    /// </summary>
    public void ManualActivate()
    {
        Activate();
    }

    /// <summary>
    /// Manual Override to Deactivate Hover Animation
    /// </summary>
    public void ManualDeactivate()
    {
        Deactivate();
    }
}
