/*
 * Hides the object when the difficulty modifier keyTargetRework has status stateTarget. The check
 * runs on Start and on each enable, and it is skipped in duel mode unless bypassDuels is set.
 */
using UnityEngine;

public class HideIfPlayerPref : MonoBehaviour
{
    [SerializeField] bool stateTarget;
    [SerializeField] string keyTarget;
    [SerializeField] DifficultyModifierOptions keyTargetRework;
    [SerializeField] bool bypassDuels;

    void Start()
    {
        if (Block())
            return;

        // keyTarget only logs a deprecation notice and plays no part in the check.
        if (keyTarget != "") { print("DEPRECATED PLAYER PREF: " + keyTarget); }

        if (DifficultyManager.GetModifierStatus(keyTargetRework) == stateTarget)
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        if (Block())
            return;

        if (DifficultyManager.GetModifierStatus(keyTargetRework) == stateTarget)
        {
            gameObject.SetActive(false);
        }
    }

    bool Block()
    {
        return !bypassDuels && DuelProgressManager.IsGameModeDuel;
    }
}
