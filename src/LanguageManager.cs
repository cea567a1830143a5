/*
 * Keeps one language panel alive across scenes: a second copy destroys itself in Awake. The saved
 * language code is read from PlayerPrefs and shown by its native name. The Cancel input hides the
 * panel; it is subscribed in Start and removed in OnDestroy.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class LanguageManager : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    public TMP_Text title;

    public static LanguageManager instance;
    private string LanguageSaveString = "LanguageSavedPath";
    public TextMeshProUGUI languageSelected;
    string targetLanguage;

    void Awake()
    {
        if (instance != null)
        {
            // If one instance already exists, destroy this duplicate.
            Destroy(gameObject);
            // Returning here keeps the duplicate from replacing instance or restoring the saved
            // language.
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        if (PlayerPrefs.HasKey(LanguageSaveString))
        {
            SetLanguageSelected(PlayerPrefs.GetString(LanguageSaveString));
        }

        // The panel starts hidden whether or not a saved language was found.
        panel.SetActive(false);
    }

    private void Start()
    {
        InputManager.PlayerControls.UI.Cancel.performed += CloseWithEsc;
    }

    private void OnDestroy()
    {
        InputManager.PlayerControls.UI.Cancel.performed -= CloseWithEsc;
    }

    private void CloseWithEsc(InputAction.CallbackContext context)
    {
        // Any Cancel press hides the panel, even when it is already hidden.
        panel.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        title.text = LeanLocalization.GetTranslationText("Language") + ":" + LeanLocalization.GetTranslationText(targetLanguage);
    }

    public void Open()
    {
        panel.SetActive(true);
    }

    public void Close()
    {
        // Close goes through PauseMenu and does not hide the panel itself.
        PauseMenu.Instance.ClosedMenuScreen();
    }

    public void SetLanguageSelected(string txt)
    {
        // The code is saved before mapping, so an unrecognized code is still stored.
        PlayerPrefs.SetString(LanguageSaveString, txt);

        string languageName = "";
        // For example, "PT" shows "Português". Any code not listed leaves the label set to an
        // empty string.
        switch (txt)
        {
            case "EN":
                languageName = "English";
                break;
            case "PT":
                languageName = "Português";
                break;
            case "ES":
                languageName = "Español";
                break;
            case "DE":
                languageName = "Deutsch";
                break;
            case "PL":
                languageName = "Polski";
                break;
            case "CN":
                languageName = "简体中文";
                break;
            case "TCN":
                languageName = "繁体中文";
                break;
            case "JP":
                languageName = "日本語";
                break;
            case "KR":
                languageName = "한국어";
                break;
        }
        languageSelected.text = languageName;
    }
}
