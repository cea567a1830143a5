/*
 * Each time the object is enabled, writes the localized label followed by the current turn out of
 * the maximum, for example 3/10.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class DuelLevelIndicator : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textBox;

    private void OnEnable()
    {
        textBox.text = $"{LeanLocalization.GetTranslationText("DuelLevelIndicator")} {DuelProgressManager.CurrentTurn}/{DuelProgressManager.MaxTurns}";
    }
}
