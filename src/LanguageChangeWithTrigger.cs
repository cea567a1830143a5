/*
 * Applies a language code to Lean Localization and records it in LanguageManager, and opens the
 * language panel when a manager exists.
 */
using UnityEngine;
using Lean.Localization;

public class LanguageChangeWithTrigger : MonoBehaviour
{
    public void SetLanguage(string _lang)
    {
        LeanLocalization.SetCurrentLanguageAll(_lang);
        LanguageManager.instance.SetLanguageSelected(_lang);
    }

    public void OpenLanguageMenu()
    {
        if (LanguageManager.instance != null)
        {
            LanguageManager.instance.Open();
        }
    }
}
