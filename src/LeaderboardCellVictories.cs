/*
 * Tooltip for a leaderboard row's win counts. ShowTooltip places the tooltip at this object and
 * fills the localized "leaderboard_victory_counter" text with the cell's active and passive wins,
 * in that order. Pressing on the object or leaving it closes the tooltip.
 */
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class LeaderboardCellVictories : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, ITooltipHaver
{
    [SerializeField]
    private LeaderboardCell leaderboardCell;
    [SerializeField]
    private TMP_Text textDisplay;

    private readonly string textKey = "leaderboard_victory_counter";

    private void Start()
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void ShowTooltip()
    {
        TooltipManager.SetControllerPosition(transform.position);
        List<string> replaceValues = new List<string>();
        replaceValues.Add(leaderboardCell.ActiveWins.ToString());
        replaceValues.Add(leaderboardCell.PassiveWins.ToString());
        ParseAux(replaceValues);
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }

    /// <summary>
    /// Placeholders are replaced left to right by the values in order. The pattern matches a
    /// parenthesized part followed by braced parts, a lone braced part, or a lone parenthesized
    /// part, and the whole match is replaced. Example: "Active {a}, passive {b}" with wins 3 and 1
    /// becomes "Active 3, passive 1".
    /// </summary>
    private void ParseAux(List<string> replaceValues)
    {
        string effectText = LeanLocalization.GetTranslationText(textKey);
        // Carriage returns are removed before matching, so they never appear in the tooltip text.
        effectText = effectText.Replace("\r", "");
        int lastIndex = 0;
        int curValueIndex = 0;
        string nextSpritified = "";
        System.Text.RegularExpressions.Match m;

        for (m = System.Text.RegularExpressions.Regex.Match(effectText, @"\([^(]+\)({[^{]+})+|{[^{]+}|\([^(]+\)", System.Text.RegularExpressions.RegexOptions.Multiline); m.Success; m = m.NextMatch())
        {
            string currentSpritified = "";
            string stringValue = replaceValues.SafeIndex(curValueIndex);
            curValueIndex++;
            nextSpritified += effectText.Substring(lastIndex, m.Index - lastIndex);

            lastIndex = m.Index + m.Length;

            currentSpritified += stringValue;
            nextSpritified += currentSpritified;
        }

        // Text after the last placeholder is appended unchanged.
        nextSpritified += effectText.Substring(lastIndex, effectText.Length - lastIndex);
        TooltipManager.Instance.SetUp(nextSpritified, "", "", "", 0);
    }
}
