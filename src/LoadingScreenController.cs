/*
 * Runs the loading screen before a duel: an animated loading label, then a countdown with a
 * background fade. Start makes the background opaque and starts the dot animation, unless
 * StartCountdown has already run. StartCountdown stops the animation and runs the countdown. The
 * countdown hides the label, fades the background in and then out, counts down whole steps and
 * shows the fight text for a second before fading it.
 */
using System.Collections;
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour
{
    [SerializeField] private TMP_Text loadingText;
    [SerializeField] private TMP_Text countdownText;
    [SerializeField] private Image background;
    [SerializeReference] private HeroRoatingAnimation heroRoatingAnimation;

    public static LoadingScreenController Instance;
    private Coroutine loadingRoutine;
    private bool hasStarted;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Color c = background.color;
        c.a = 1;
        background.color = c;

        // StartCountdown can be called from another object's Start before this one runs, so the
        // flag keeps the loading animation from starting after the countdown.
        if (hasStarted)
            return;

        loadingRoutine = StartCoroutine(Loading());
    }

    public void StartCountdown(float delay = 3f)
    {
        hasStarted = true;

        if (loadingRoutine != null)
            StopCoroutine(loadingRoutine);

        StartCoroutine(Countdown(delay));
    }

    private IEnumerator Loading()
    {
        string baseText = LeanLocalization.GetTranslationText("DuelFirstLoading", "", "Loading");
        loadingText.text = baseText;

        while (true)
        {
            loadingText.text += ".";
            yield return new WaitForSeconds(.5f);
            loadingText.text += ".";
            yield return new WaitForSeconds(.5f);
            loadingText.text += ".";
            yield return new WaitForSeconds(.5f);
            loadingText.text = baseText;
        }
    }

    private IEnumerator Countdown(float delay)
    {
        loadingText.gameObject.SetActive(false);
        countdownText.gameObject.SetActive(true);

        heroRoatingAnimation.HideAnim();

        float fadeHoldDelay = 1f;

        // With the default delay of 3 the background fades to opaque over 1 second, then to
        // transparent over the remaining 2.
        background.DOFade(1, fadeHoldDelay).onComplete += () => background.DOFade(0, delay - fadeHoldDelay);

        // Counts down from delay in steps of one: 3 shows 3..., 2..., 1..., while 2.5 would show
        // 2.5..., 1.5..., 0.5....
        for (float i = delay; i > 0; i -= 1)
        {
            countdownText.text = $"{i}...";
            yield return new WaitForSeconds(1);
        }

        countdownText.text = LeanLocalization.GetTranslationText("DuelFight");

        yield return new WaitForSeconds(1);

        countdownText.DOFade(0, .25f);
    }
}
