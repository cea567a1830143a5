using Lean.Localization;
using UnityEngine;

/// <summary>
/// Quit from the main menu (Esc there, or a button): asks for confirmation, saves and quits.
/// </summary>
public class EndGameOnTrigger : MonoBehaviour
{
    public static EndGameOnTrigger instance;

    private void Awake()
    {
        instance = this;
    }

    public void EndGameConfirm()
    {
        ConfirmScreenManager.instance.CallConfirmScreen(LeanLocalization.GetTranslationText("QuitGame"), EndGame);
    }

    private void EndGame()
    {
        WickedSaveManager.Instance.SaveAll();
        Application.Quit();
    }
}
