/*
 * Deactivates this object at Start when the current game mode is a duel.
 */
using UnityEngine;

public class HideOnDuel : MonoBehaviour
{
    void Start()
    {
        if (DuelProgressManager.IsGameModeDuel) gameObject.SetActive(false);
    }
}
