/*
 * Runs one persistent popup that shows a translated message with action buttons. SetMessage shows
 * the body, hides every button, resets the button counter and starts navigation after two frame
 * ends. SetButton calls made after it then fill the buttons in order, and RemoveBackButton can
 * hide the close button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class WarningManager : MonoBehaviour
{
    public static WarningManager Instance;

    [SerializeField] TMP_Text message;

    [SerializeField] List<Button> buttons = new();
    [SerializeField] List<Sprite> buttonSprites = new();

    [SerializeField] GameObject messageBody;
    [SerializeField] Button closeButton;

    /// <summary>
    /// Index of the next button to fill. It is static, is shared across calls and is reset by
    /// SetMessage.
    /// </summary>
    static int buttonNext = 0;
    void Awake()
    {
        if (Instance != null)
        {
            // Destroys only this duplicate component, leaving its GameObject in place.
            Destroy(this);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
            closeButton.onClick.AddListener(DisableNavigation);

            foreach(Button button in buttons)
            {
                button.onClick.AddListener(DisableNavigation);
            }
        }
    }

    public bool IsShowing()
    {
        return messageBody.activeInHierarchy;
    }

    void DisableNavigation()
    {
        messageBody.GetComponent<NavigationManager>().CloseScreen();
    }

    public static string SetMessage(string text)
    {
        // The text is used as the translation key and also as the fallback when no translation
        // exists.
        Instance.message.text = LeanLocalization.GetTranslationText(text, "", text);

        Instance.buttons.ForEach(x => x.gameObject.SetActive(false));
        buttonNext = 0;

        Instance.messageBody.SetActive(true);
        Instance.closeButton.gameObject.SetActive(true);
        Instance.StartCoroutine(Instance.ActivateNavigation());

        return text;
    }

    IEnumerator ActivateNavigation()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Instance.messageBody.GetComponent<NavigationManager>().ActivateNavigation();
    }

    public static string SetMessage(int errorCode, string text)
    {
        // For code 404 and the text Timeout, this builds "Error 404: Timeout" with the word Error
        // translated, then passes the whole string through SetMessage's lookup.
        return SetMessage($"{LeanLocalization.GetTranslationText("Error", "", "Error")} {errorCode}: {text}");
    }

    public static void SetButtonContinue()
    {
        SetUpButton(Instance.buttonSprites[0], "Continue", () => Instance.messageBody.SetActive(false));
    }


    public static void SetButtonCancel(ButtonColor buttonColor = ButtonColor.Red)
    {
        // SafeIndex clamps the colour's index into the sprite list, unlike the fixed indices used
        // by the other preset buttons.
        SetUpButton(Instance.buttonSprites.SafeIndex((int)buttonColor), "InputCancel", () => Instance.messageBody.SetActive(false));
    }


    public static void SetButtonMenu()
    {
        SetUpButton(Instance.buttonSprites[1], "QuitToMenu", () => { LevelLoader.Instance.GoToScene("Menu"); Instance.messageBody.SetActive(false); });
    }


    public static void SetButtonLethal()
    {
        SetUpButton(Instance.buttonSprites[1], "QuitGame", () => Application.Quit());
    }


    public static void SetButtonDiscord()
    {
        SetUpButton(Instance.buttonSprites[2], "Discord", () => Application.OpenURL("https://discord.gg/placeholder"));
    }

    public static void SetButtonCustom(UnityAction action, string buttonText = "button_genericOK", ButtonColor buttonColor = ButtonColor.Grey)
    {
        // ButtonColor.None passes no sprite, so the button keeps the sprite it already had. The
        // action runs before the popup hides.
        SetUpButton(buttonColor == ButtonColor.None ? null : Instance.buttonSprites.SafeIndex((int)buttonColor), buttonText, () => { action.Invoke(); Instance.messageBody.SetActive(false); } );
    }

    public static void RemoveBackButton()
    {
        Instance.closeButton.gameObject.SetActive(false);
    }

    static void SetUpButton(Sprite sprite, string text, UnityAction action)
    {
        // SafeIndex clamps the counter, so once the last button is used, further calls reuse and
        // overwrite that last button.
        Button button = Instance.buttons.SafeIndex(buttonNext);
        buttonNext++;

        // Clears listeners added at runtime, including earlier message actions, so a reused button
        // does not run them.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);

        if(sprite)
        {
            button.GetComponentInChildren<Image>().sprite = sprite;
        }

        button.GetComponentInChildren<TMP_Text>().text = LeanLocalization.GetTranslationText(text, "", text);
        button.gameObject.SetActive(true);
    }

    void TestMessage()
    {
        SetMessage("Unknown error\nSend the logs to Morrow!");
        SetButtonMenu();
        SetButtonDiscord();
    }
}
