/*
 * Allows the reward overlay while this object is enabled, and on enable shows any rewards queued
 * while it was not.
 */
using UnityEngine;

public class RewardContextTrigger : MonoBehaviour
{
    private void OnEnable()
    {
        RewardManager.Instance.CanTriggerRewardHere = true;
        RewardManager.Instance.OpenRewardOverlay();
    }

    private void OnDisable()
    {
        RewardManager.Instance.CanTriggerRewardHere = false;
    }
}
