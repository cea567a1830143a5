/*
 * Drives a UI button's look and feedback under keyboard or controller navigation. The public
 * Selected starts a routine that waits for the end of the frame, swaps in the highlight sprite,
 * fires OnSelected, optionally clicks the button, then plays a short scale pulse. Update resets
 * the sprite and the bounce effect on any frame where this object is not the EventSystem's current
 * selection. The scale recorded on first enable is the base every pulse starts from and returns
 * to, and ScaleAnimation holds the running pulse so that a new one stops it first.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Navigate_Button : MonoBehaviour
{
    public Sprite originalImg, highlightImg;
    public Image TargetImage;
    public bool InstantSelect;
    public UnityEvent OnSelected;
    public bool staticScale;
    /// <summary>
    /// Ensures originalScale is recorded once, so a pulse cut short by a disable is never taken as
    /// the base scale.
    /// </summary>
    bool initialized;
    Button myBtn;
    BounceOnHover myBounceHover;
    Vector3 originalScale;
    Coroutine ScaleAnimation;
    Selectable mySelectable;
    /// <summary>
    /// Starts true; while the window lacks focus, Selected and SelectRoutine do nothing.
    /// </summary>
    bool FocusAplication =true ;


    


    public bool BlockWhenRewardActive;

    private void Awake()
    {
        myBtn = GetComponent<Button>();
        myBounceHover = GetComponentInChildren<BounceOnHover>();
        mySelectable = GetComponentInChildren<Selectable>();
    }

    void OnEnable()
    {
        if (staticScale)
            return;

        if (!initialized)
        {
            originalScale = transform.localScale;
            initialized = true;
        }
        else
        {
            transform.localScale = originalScale;
        }
    }

    void OnDisable()
    {
        if (staticScale)
            return;

        // Stops any running pulse and restores the base scale, so a half-finished pulse does not
        // carry over into the next enable.
        if (ScaleAnimation != null)
        {
            StopCoroutine(ScaleAnimation);
            ScaleAnimation = null;
        }
        transform.localScale = originalScale;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        FocusAplication = hasFocus;
    }
    public void NotSelected()
    {
        if (TargetImage != null && originalImg != null)
            TargetImage.sprite = originalImg;

        if (staticScale)
            return;

        if (myBounceHover)
            myBounceHover.ResetScale();
    }
    void Update()
    {
        // RewardManager is queried every frame, and the Button component stays off while a reward
        // is showing.
        if (BlockWhenRewardActive)
            myBtn.enabled = !RewardManager.Instance.IsShowing();

        // Logica de quitar seleccion si el control remoto navego a otra parte del menu
        DisableWhenTutorialIsRunning();
        // With no EventSystem, the visuals are left unchanged.
        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == gameObject)
            return;
        NotSelected();
    }

    /// <summary>
    /// Acts only in the Tutorial game mode; outside it the selectable's enabled state is not
    /// touched, so a value set during the tutorial stays.
    /// </summary>
    public void DisableWhenTutorialIsRunning()
    {
        // Tutorial conditions
        if (WickedSaveManager.CurrentGameMode == "Tutorial")
        {
            if (TutorialManager.canUseInputsWhileTutorial)
            {
                mySelectable.enabled = true;
            }
            else if (TutorialManager.Instance != null)
            {

                mySelectable.enabled = !TutorialManager.Instance == true;

            }
            else
                mySelectable.enabled = true;
        }
    }

    public void Selected()
    {
        // Tutorial conditions
        if (WickedSaveManager.CurrentGameMode == "Tutorial")
        {
            // Selection is ignored while a tutorial instance exists, unless inputs are allowed
            // during the tutorial.
            if (!TutorialManager.canUseInputsWhileTutorial && TutorialManager.Instance != null)
                return;
        }

        if (!gameObject.activeInHierarchy || !FocusAplication)
            return;

        StartCoroutine(SelectRoutine());
    }

    IEnumerator SelectRoutine()
    {
        if (!FocusAplication)
            yield break;

        yield return new WaitForEndOfFrame();
        if (TargetImage != null && highlightImg != null)
            TargetImage.sprite = highlightImg;

        OnSelected?.Invoke();

        // With InstantSelect, simply navigating onto the button also fires its click.
        if (InstantSelect && myBtn != null)
            myBtn?.onClick?.Invoke();

        if (staticScale)
            yield break;

        // Restarts from the base scale so that overlapping pulses do not compound.
        if (ScaleAnimation != null)
        {
            StopCoroutine(ScaleAnimation);
            transform.localScale = originalScale;
        }
        ScaleAnimation = StartCoroutine(ScaleUpDownRoutine(1.2f, .1f));
    }

    /// <summary>
    /// x multiplies the base scale and duration covers each half: with 1.2 and 0.1, the scale grows
    /// to 1.2 times over 0.1 s and shrinks back over another 0.1 s.
    /// </summary>
    IEnumerator ScaleUpDownRoutine(float x, float duration)
    {
        if (TutorialManager.IsRunning)
            yield break;

        if (staticScale)
            yield break;

        Vector3 startScale = originalScale;
        Vector3 targetScale = startScale * x;

        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            // If the object deactivates mid-pulse, the routine stops where it is, and OnDisable
            // restores the scale.
            if (!gameObject.activeInHierarchy)
                yield break;

            transform.localScale = Vector3.Lerp(startScale, targetScale, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact peak, because the last lerp frame usually stops short of a fraction
        // of 1.
        transform.localScale = targetScale;
        elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            if (!gameObject.activeInHierarchy)
                yield break;

            transform.localScale = Vector3.Lerp(targetScale, startScale, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        transform.localScale = startScale;
        // The handle is cleared only when the pulse completes normally.
        ScaleAnimation = null;
    }

    public void ManualScaleFx(float x, float duration)
    {
        if (staticScale)
            return;

        if (!gameObject.activeInHierarchy)
            return;

        if (ScaleAnimation != null)
        {
            StopCoroutine(ScaleAnimation);
            transform.localScale = originalScale;
        }
        ScaleAnimation = StartCoroutine(ScaleUpDownRoutine(x, duration));

    }

    public void FixedScale()
    {
        ManualScaleFx(1.2f, .1f);
    }
}
