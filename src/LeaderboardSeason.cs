/*
 * Shows the season title as two localized strings around DuelServerComs.CurrentSeason. The title
 * is set at Start and rebuilt on every connection state change while the object is enabled.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class LeaderboardSeason : MonoBehaviour
{
    [SerializeField]
    private TMP_Text text;

    /// <summary>
    /// The state is ignored; this overload only matches the event signature.
    /// </summary>
    private void UpdateText(DuelServerComs.ConnectionState state)
    {
        UpdateText();
    }

    private void UpdateText()
    {
        text.text = $"{LeanLocalization.GetTranslationText("DuelLeaderboard")} {DuelServerComs.CurrentSeason} {LeanLocalization.GetTranslationText("DuelLeaderboardPost")}";
    }

    private void Start()
    {
        UpdateText();
    }

    private void OnEnable()
    {
        DuelServerComs.OnComsStateChange += UpdateText;
    }

    private void OnDisable()
    {
        DuelServerComs.OnComsStateChange -= UpdateText;
    }
}
