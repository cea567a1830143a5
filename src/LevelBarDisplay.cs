/*
 * Shows the account level, the XP count and an XP fill bar. It refreshes on enable and whenever
 * AccountManager raises OnXPChange or OnLevelUp. The handlers are removed on disable, so an
 * inactive bar stops receiving these events.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Lean.Localization;

public class LevelBarDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text levelCounter;
    [SerializeField] private TMP_Text numericalXP;
    [SerializeField] private Slider sliderXP;

    private void OnEnable()
    {
        UpdateAll();
        AccountManager.OnXPChange += UpdateAll;
        AccountManager.OnLevelUp += UpdateAll;
    }
    private void OnDisable()
    {
        AccountManager.OnXPChange -= UpdateAll;
        AccountManager.OnLevelUp -= UpdateAll;
    }
    /// <summary>
    /// Matches the int-taking event signature; the argument is ignored because every value is read
    /// again from AccountManager.
    /// </summary>
    private void UpdateAll(int obj) { UpdateAll(); }
    private void UpdateAll()
    {
        int curXP = AccountManager.GetCurrentXP();
        int neededXP = AccountManager.GetNeededXP();
        if (numericalXP) { numericalXP.text = string.Format("({0}/{1})", curXP, neededXP); }
        if (levelCounter) { levelCounter.text = string.Format("{0} {1}", LeanLocalization.GetTranslationText("AccountLevel"), AccountManager.GetLevel()); }

        // Float division avoids integer truncation; for example, 30/120 gives 0.25 instead of 0.
        if (sliderXP) { sliderXP.value = (float)curXP / (float)neededXP; }
    }
}
