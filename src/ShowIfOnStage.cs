/*
 * Disables the object at Start in duel mode or when the current map zone differs from the
 * configured one.
 */
using UnityEngine;

public class ShowIfOnStage : MonoBehaviour
{
    [SerializeField] ZoneId zone;
    void Start()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            gameObject.SetActive(false);
            return;
        }

        if (MapGlobalInfo.zone == zone)
            return;

        gameObject.SetActive(false);
    }
}
