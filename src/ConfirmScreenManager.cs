/*
 * Keeps one persistent confirmation popup. Callers pass a message and an action. The popup fills
 * in the text, rebinds the confirm button to run that action, localizes the button labels and then
 * shows the body a few frames later. Both entry points do nothing while WarningManager reports a
 * warning on screen, so a warning always takes priority. The cancel and close buttons are bound
 * once in Start, while the confirm button is rebound on every call.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfirmScreenManager : MonoBehaviour
{
    /// <summary>
    /// Prefix for localization keys, so the default labels resolve the keys "Opt_Confirm" and
    /// "Opt_Cancel".
    /// </summary>
    const string OPTION_BASE = "Opt_";
    public GameObject MessageBody;
    public TextMeshProUGUI messageText;
    public Button confirmButton;
    public Button cancelButton;
    public Button closeButton;


    public static ConfirmScreenManager instance;
    NavigationManager myNavigation;
    // Start is called before the first frame update
    void Start()
    {
        
        
        // A second copy removes its own component and leaves the first instance as the one callers
        // reach through instance.
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);
        instance = this;

        cancelButton.onClick.AddListener(DisableNavigation);
        closeButton.onClick.AddListener(DisableNavigation);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// textConfirm and textCancel are localization keys, not display text; they go through
    /// LeanLocalization before being shown.
    /// </summary>
    public void CallConfirmScreen(string message, Action ConfirmAction, string textConfirm = OPTION_BASE + "Confirm", string textCancel = OPTION_BASE + "Cancel")
    {


        if (WarningManager.Instance.IsShowing())
        {
            return;
        }
        
        Debug.Log("Open POPUP");
        messageText.text = message;
        // Clearing the old listeners means only the latest caller's action runs. Without this,
        // each popup would also run every earlier confirm action.
        confirmButton.onClick.RemoveAllListeners();

        // Runs the caller's action first, then hides the body, so the action can still query
        // IsScreenOpen as true.
        confirmButton.onClick.AddListener(() => { ConfirmAction.Invoke(); DisableNavigation(); MessageBody.SetActive(false); });
        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);

        confirmButton.GetComponentInChildren<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText(textConfirm);
        cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText(textCancel);

        StartCoroutine(renderRoutine());
    }

    /// <summary>
    /// Same flow as CallConfirmScreen, but the cancel button is hidden, which leaves confirm as the
    /// only button choice.
    /// </summary>
    public void CallConfirmScreenOnlyConfirm(string message, Action ConfirmAction, string textConfirm = OPTION_BASE + "Confirm")
    {
        if (WarningManager.Instance.IsShowing())
        {
            return;
        }

        messageText.text = message;
        confirmButton.onClick.RemoveAllListeners();

        confirmButton.onClick.AddListener(() => { ConfirmAction.Invoke(); DisableNavigation(); MessageBody.SetActive(false); });
        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);

        confirmButton.GetComponentInChildren<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText(textConfirm);

        StartCoroutine(renderRoutine());
    }


    /// <summary>
    /// Shows the body only after three end-of-frame waits, and turns on its NavigationManager one
    /// frame after that. The body's NavigationManager must exist or the last step throws.
    /// </summary>
    IEnumerator renderRoutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        MessageBody.SetActive(true);
        yield return new WaitForEndOfFrame();
        MessageBody.GetComponent<NavigationManager>().ActivateNavigation();
    }

    public bool IsScreenOpen()
    {

        // Uses activeSelf, so this reports the body's own flag even when a parent is inactive.
        return MessageBody.activeSelf;
    }

    void DisableNavigation()
    {
    }
}
