/*
 * Opens the achievement screen through PauseMenu and, on each enable, labels an optional text with
 * the completed and total counts, such as "12/40".
 */
using UnityEngine;
using FM.FloatingText;
using TMPro;

public class AchievementInterfaceTrigger : MonoBehaviour
{
    // Public Methods

    [SerializeField] TMP_Text achievementCountButton;
    public void Show()
    {
        PauseMenu.Instance.StartedAchievementScreen();
    }

    private void OnEnable()
    {
        if (achievementCountButton) { achievementCountButton.text = string.Format("{0}/{1}", AchievementManager.GetCompleteCount(), AchievementManager.GetAchievementCount()); }
    }
}
