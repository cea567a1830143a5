/*
 * Scales a mask transform from zero toward the scale it had at Awake (or back down to zero when
 * invert is set) over a duration, with optional charging and ending sounds on a temporary
 * AudioSource object. At the end it activates every listed effect, with the owning entity as both
 * target and owner. Awake records the mask's starting scale as the maximum, so the mask must be at
 * full size when the component wakes. SetTimer changes only the default duration that later
 * Activate calls use.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircleFillVFX : MonoBehaviour, IDelayedActivation {
    [SerializeField] private float autoDuration = 4f;
    [SerializeField] private List<EffectBase> vfxs = new List<EffectBase>();

    [SerializeField] private bool playOnStart, invert;
    [SerializeField] private Transform maskTransform;

    [Header("SFX")] [SerializeField] private AudioClip chargingSFX;

    [SerializeField] private float chargingSFXVolume = 1f;
    [SerializeField] private bool chargingSFXLoop = true;

    [SerializeField] private AudioClip endingSFX;
    [SerializeField] private float endingSFXVolume = 1f;


    private float maxSizeX, maxSizeY;

    private Coroutine coroutine;
    private AudioSource runningAudioSource;
    private EntityController entityController;

    private void Awake() {
        // Captured once, here and not per run, so each fill reuses the same owner and full size
        // even after the mask has been scaled down.
        entityController = gameObject.GetComponentPlugged<EntityController>();
        maxSizeX = maskTransform.localScale.x;
        maxSizeY = maskTransform.localScale.y;
    }

    void Start() {
        if (playOnStart) {
            Activate();
        }
    }

    /// <summary>
    /// A negative duration uses autoDuration; restarting stops the running fill first and
    /// destroys its audio object.
    /// </summary>
    public void Activate(float duration = -1) {
        if (coroutine != null) {
            StopCoroutine(coroutine);
            if (runningAudioSource) {
                Destroy(runningAudioSource.gameObject);
            }
        }
        coroutine = StartCoroutine(FillerRoutine(duration < 0 ? autoDuration : duration));
    }

    System.Collections.IEnumerator FillerRoutine(float duration) {
        AudioSource audioSource = null;

        // One temporary object carries both clips, so it is created if either sound is assigned.
        if (chargingSFX || endingSFX) {
            audioSource = new GameObject("OwlBossAudioClip", typeof(AudioSource)).GetComponent<AudioSource>();
            runningAudioSource = audioSource;
        }
        if (chargingSFX) {
            audioSource.loop = chargingSFXLoop;
            audioSource.clip = chargingSFX;
            audioSource.volume = chargingSFXVolume * AudioVolumes.EffectVolume;
            audioSource.Play();
        }




        // Holds the end time rather than the time elapsed. A duration of zero or less skips the
        // loop entirely and goes straight to the ending steps.
        float timer = Time.time + duration;
        while (timer > Time.time) {
            // Fraction of time still remaining. For example, with duration 4 and 1 s gone, 3/4 =
            // 0.75, and without invert this becomes 0.25 of the maximum scale.
            float percent = Mathf.Clamp01((timer - Time.time) / duration);
            if (!invert) {
                percent = 1f - percent;
            }
            maskTransform.localScale = new Vector3(percent * maxSizeX, percent * maxSizeY);

            yield return null;
        }

        if (endingSFX) {
            audioSource.loop = false;
            audioSource.clip = endingSFX;
            audioSource.volume = endingSFXVolume * AudioVolumes.EffectVolume;
            audioSource.Play();
        }
        else if (audioSource) {
            audioSource.Stop();

        }

        if (audioSource) {

            // The 4 s delay lets the ending clip play out before its object is removed.
            Destroy(audioSource.gameObject, 4f);
            // Clearing the field keeps a later Activate from destroying an object that is already
            // scheduled to go.
            runningAudioSource = null;
        }

        vfxs.ForEach(x => x.Activate(entityController, entityController, gameObject));
    }
    public void SetTimer(float newDelay) {
        autoDuration = newDelay;
    }
}
