/*
 * Makes the continue button interactable only when both flags are set: the duel server reports it
 * can play, and, on the first screen, a hero has been bought. On other screens the purchase flag
 * is set at once. While the server is not ready, an animated loading label runs and Start polls
 * once per frame before calling Connect. The purchase handler and Connect both call ReadyCheck, so
 * the button turns on in whichever order the two conditions arrive.
 */
using System.Collections;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DuelLogInContinue : MonoBehaviour
{
    [SerializeField] private bool firstScreen;
    [SerializeField] private Button button;
    [SerializeField] private TMP_Text buttonText;
    [SerializeField] private PartyHero[] heroes;

    private Coroutine loadingCoroutine;

    private bool loginCheck = false;
    private bool heroBuyCheck = false;

    private IEnumerator Start()
    {
        // The else belongs to the if, not the foreach, so only screens without firstScreen skip
        // waiting for a purchase.
        if (firstScreen)
            foreach (PartyHero card in heroes)
                card.OnBuyHero += (_) =>
                {
                    heroBuyCheck = true;
                    ReadyCheck();
                };
        else
            heroBuyCheck = true;

        if (!DuelServerComs.CanPlay)
        {
            loadingCoroutine = StartCoroutine(LoadingText());

            while (!DuelServerComs.CanPlay)
                yield return null;
        }

        Connect();
    }

    private IEnumerator LoadingText()
    {
        // With no button assigned the coroutine ends at once and the label is never animated.
        if (!button)
            yield break;

        button.interactable = false;
        buttonText.color = Color.grey;
        string baseText = LeanLocalization.GetTranslationText("DuelFirstLoading");
        buttonText.text = baseText;

        // Loops forever, adding up to three dots half a second apart before restoring the base
        // text; only Connect stops it.
        while (true)
        {
            buttonText.text += ".";
            yield return new WaitForSeconds(.5f);
            buttonText.text += ".";
            yield return new WaitForSeconds(.5f);
            buttonText.text += ".";
            yield return new WaitForSeconds(.5f);
            buttonText.text = baseText;
        }
    }

    private void Connect()
    {
        if (!DuelServerComs.CanPlay)
        {
            return;
        }

        if (loadingCoroutine != null)
            StopCoroutine(loadingCoroutine);

        // Overwrites whatever dots were left when the animation was stopped.
        buttonText.text = LeanLocalization.GetTranslationText("Continue");
        loginCheck = true;
        ReadyCheck();
    }

    private void ReadyCheck()
    {
        if (!loginCheck || !heroBuyCheck)
            return;

        button.interactable = true;
        buttonText.color = Color.white;
    }
}
