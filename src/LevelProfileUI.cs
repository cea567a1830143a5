/*
 * Keeps a level label and an XP slider in step with AccountManager. It subscribes to the level-up
 * and XP events on enable, refreshes at once, and unsubscribes on disable.
 */
using Lean.Localization;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelProfileUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI level;
    [SerializeField] private Slider slider;

    private void OnEnable()
    {
        AccountManager.OnLevelUp += UpdateLevel;
        AccountManager.OnXPChange += UpdateLevel;
        UpdateLevel();
    }

    private void OnDisable()
    {
        AccountManager.OnLevelUp -= UpdateLevel;
        AccountManager.OnXPChange -= UpdateLevel;
    }

    /// <summary>
    /// This overload matches the event signature; the new level is ignored because every value is
    /// re-read from AccountManager.
    /// </summary>
    void UpdateLevel(int newLevel)
    {
        UpdateLevel();
    }

    private void UpdateLevel()
    {
        level.text = AccountManager.GetLevel().ToString();
        slider.maxValue = AccountManager.GetNeededXP();
        slider.value = AccountManager.GetCurrentXP();
    }
}
