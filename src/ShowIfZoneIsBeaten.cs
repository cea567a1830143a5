/*
 * Disables the object at Start unless its configured zone is beaten, reading status from ZonesData
 * by fixed index, Forest 0 through Dreek 4. Duel mode and the editor unlock leave the object
 * untouched.
 */
using UnityEngine;

public class ShowIfZoneIsBeaten : MonoBehaviour
{
    [SerializeField] ZoneId zone;
    void Start()
    {
        if (DuelProgressManager.IsGameModeDuel || ClassicTooltips.UnlockAllInEditor(gameObject))
            return;

        // Any zone without a case here falls through and hides the object.
        switch (zone)
        {
            case ZoneId.Forest:
                if (ZonesManager.Instance.ZonesData[0].Status == ZoneStates.Beaten)
                    return;
                break;
            case ZoneId.Frost:
                if (ZonesManager.Instance.ZonesData[1].Status == ZoneStates.Beaten)
                    return;
                break;
            case ZoneId.Deep:
                if (ZonesManager.Instance.ZonesData[2].Status == ZoneStates.Beaten)
                    return;
                break;
            case ZoneId.Koiland:
                if (ZonesManager.Instance.ZonesData[3].Status == ZoneStates.Beaten)
                    return;
                break;
            case ZoneId.Dreek:
                if (ZonesManager.Instance.ZonesData[4].Status == ZoneStates.Beaten)
                    return;
                break;
        }

        gameObject.SetActive(false);
    }
}
