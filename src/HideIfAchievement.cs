/*
 * Hides the object on enable when the achievement's Completed value equals stateTarget; a
 * non-empty achievementTarget only logs a deprecation notice.
 */
using UnityEngine;

public class HideIfAchievement : MonoBehaviour
{
    [SerializeField] bool stateTarget;
    [SerializeField] string achievementTarget;
    [SerializeField] AchievementCodes achievement;

    void Awake()
    {
        if (achievementTarget != "") { print("DEPRECATED ACHIEVEMENT USE " + gameObject.name); }
    }
    void OnEnable()
    {
        if (AchievementManager.GetAchievement(achievement).Completed == stateTarget)
        {
            gameObject.SetActive(false);
        }
    }
}
