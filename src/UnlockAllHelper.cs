using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// A simple helper script to unlock all content in he game
/// </summary>
public class UnlockAllHelper : MonoBehaviour
{
    /// <summary>
    /// Forwards to AchievementManager, so it works only after that singleton exists.
    /// </summary>
    public void UnlockAll()
    {
        AchievementManager.Instance.UnlockAll();
    }
}
