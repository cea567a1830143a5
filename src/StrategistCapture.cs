/*
 * A capture circle: every 0.2 s it checks for non-pet units. While some are present the fill rises
 * at 1/captureTime per second; otherwise it decays at decayRate times that speed. At full it runs
 * every effect on each unit returned by a radius-60 query, plays its visuals, stops detecting and
 * fires OnCapture. Subclasses can override DetectCapture and drive the fill through AddFillValue
 * with a signed factor instead. Reset is their hook for a fill that drains to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Audio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StrategistCapture : MonoBehaviour
{
    /// <summary>
    /// Seconds to fill from empty at factor 1; 5 means 0.2 of the circle per second.
    /// </summary>
    [SerializeField] protected float captureTime = 5;
    [SerializeField] protected float captureRadius = 2;
    [SerializeField] private Image circleBase;
    [SerializeField] protected Image circleFill;
    /// <summary>
    /// A fraction of the fill speed. At 0.25 with captureTime 5, a full circle takes 20 s to empty.
    /// </summary>
    [SerializeField] private float decayRate = 0.25f;
    [SerializeField] private FadeAndDieImage fader;
    [SerializeField] private AudioClip audioClip;

    public List<EffectBase> Effects = new List<EffectBase>();

    protected EntityController entityController;

    public Action OnCapture;

    private Coroutine dectectCaptureCoroutine;
    private Coroutine incrementerRef;
    /// <summary>
    /// Lets IncreaseCapture and ReduceCapture start their coroutine only when the direction
    /// changes, not on every detection tick. Because it starts false, an empty circle does not
    /// begin a pointless decay.
    /// </summary>
    private bool lastWasPositive = false;
    protected float fillTotal;
    private float lastCapture;
    private AttributeController attributeController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    protected virtual void Start()
    {
        // Pops in from 1.3 times its scale down to the current scale over 0.5 s.
        float startingScale = transform.localScale.x * 1.3f;
        transform.DOScale(transform.localScale.x, 0.5f).From(startingScale).SetEase(Ease.OutFlash);
        circleFill.fillAmount = fillTotal;
        StartDetection();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, captureRadius);
    }

    private void StartDetection()
    {
        // Assigns only when null, so calling it again cannot start a second detection loop.
        dectectCaptureCoroutine ??= StartCoroutine(DetectCapture());
    }

    private void StopDetection()
    {
        if (dectectCaptureCoroutine != null)
        {
            StopCoroutine(dectectCaptureCoroutine);
            dectectCaptureCoroutine = null;
        }
    }

    protected void ReduceCapture()
    {
        if (!lastWasPositive) return;

        // Stops the running fill loop so the two directions never run together.
        if (incrementerRef != null) StopCoroutine(incrementerRef);
        incrementerRef = StartCoroutine(Incrementer(false));

        lastWasPositive = false;
    }

    protected virtual void IncreaseCapture()
    {
        if (lastWasPositive) return;

        if (incrementerRef != null) StopCoroutine(incrementerRef);
        incrementerRef = StartCoroutine(Incrementer(true));

        lastWasPositive = true;
    }

    protected bool AddFillValue(float factor)
    {
        // A zero factor returns early, so a frozen state neither moves the fill nor triggers
        // Reset.
        if (factor == 0) return false;

        // Reset should fire only on the frame the fill reaches zero from above, not on every frame
        // it sits at zero.
        bool wasEmpty = fillTotal == 0;

        // Example: captureTime 5, deltaTime 0.02 and factor 2 add 0.2 × 0.02 × 2 = 0.008.
        fillTotal += 1f / captureTime * Time.deltaTime * factor;
        fillTotal = Mathf.Clamp01(fillTotal);
        circleFill.fillAmount = fillTotal;

        if (fillTotal >= 1) //Capture
        {
            Activate();
            // True tells the caller that the capture happened, so it can stop feeding values.
            return true;
        }
        if (!wasEmpty && fillTotal == 0)
        {
            Reset();
        }
        return false;
    }

    protected virtual void Reset()
    {

    }

    /// <summary>
    /// Runs each frame until a capture or an empty fill. The rising branch does not clamp, because
    /// Activate ends the loop. The falling branch clamps a negative result to zero before stopping.
    /// </summary>
    private IEnumerator Incrementer(bool positive)
    {

        while (true)
        {
            if (positive)
            {
                fillTotal += 1f / captureTime * Time.deltaTime;
                circleFill.fillAmount = fillTotal;

                if (fillTotal >= 1) //Capture
                {
                    Activate();
                    break;
                }
            }
            else
            {

                fillTotal -= 1f / captureTime * Time.deltaTime * decayRate;
                circleFill.fillAmount = fillTotal;

                if (fillTotal < 0) //Lost
                {
                    fillTotal = 0;
                    break;
                }
            }

            yield return null;
        }
    }

    protected virtual IEnumerator DetectCapture()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            TargetSelectionHelper.GetAllUnitsInRadius(transform.position, captureRadius, out List<EntityController> units, entityController.Team, true, false);
            // Pets in the area neither hold nor advance the capture.
            units = units.Where(x => !x.IsOfTag("pet")).ToList();
            if (units.IsEmpty())
            {
                ReduceCapture();
                continue;
            }

            IncreaseCapture();
        }
    }

    private void Activate()
    {
        VisualTrigger();

        // Each effect loads this circle's attributes right before it is applied to each target, so
        // every activation sees current values.
        if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 60, out List<EntityController> list, entityController.Team, true, true))
        {
            foreach (var enemy in list)
            {
                foreach (var effect in Effects)
                {
                    effect.LoadAttributes(attributeController);
                    effect.Activate(enemy, entityController, gameObject);
                }
            }
        }
    }

    private void VisualTrigger()
    {
        // The base ring hides and the circle swells to 1.3 times its size as it fades out.
        circleBase.gameObject.SetActive(false);

        float startingScale = transform.localScale.x * 1.3f;
        transform.DOScale(startingScale, 0.5f).From(transform.localScale.x).SetEase(Ease.OutFlash);

        fader.Activate(0.25f, 1);
        // Ends detection so no later tick restarts a fill loop on a captured circle.
        StopDetection();

        // Subscribers such as a spawner can chain the next circle from here.
        OnCapture?.Invoke();
        if (audioClip) SoundManager.Play(audioClip, AudioVolumes.EffectVolume);
    }
}
