using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Interface for handling achievements with different platforms
/// </summary>
public interface IConnectionAchievement
{
    /// <summary>
    /// used to initialize platform achievements
    /// </summary>
    /// <returns> IEnumerator for IE handling</returns>
    IEnumerator Initialize();

    /// <summary>
    /// sets the current progress of an achievement
    /// </summary>
    /// <param name="achievementData">achievement to be updated</param>
    void SetProgress(AchievementData achievementData);

    /// <summary>
    /// sets the achievement as completed
    /// </summary>
    /// <param name="achievementData">achievement to be completed</param>
    void SetComplete(AchievementData achievementData);

    /// <summary>
    /// Gets the current achievement state
    /// </summary>
    /// <param name="achievementID">achievement to be acessed</param>
    /// <returns>if achievement is complete</returns>
    bool GetComplete(int achievementID);

    /// <summary>
    /// Resets an achievement
    /// </summary>
    /// <param name="achievementID">achievement to be reseted</param>
    void Reset(int achievementID);

    /// <summary>
    /// Resets all achievements
    /// </summary>
    void ResetAll();

    /// <summary>
    /// Checks if the connection is ready
    /// </summary>
    /// <returns>if the client is already handling achievements</returns>
    bool IsReady();

    /// <summary>
    /// Force complete an achievement: Mainly because of dependency
    /// </summary>
    void ForceComplete(AchievementData achievementData);
}
