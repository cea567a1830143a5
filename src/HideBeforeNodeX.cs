/*
 * Disables the object at start during the first act, unless the editor unlock check passes.
 */
using UnityEngine;

public class HideBeforeNodeX : MonoBehaviour
{
    void Start()
    {
        if (MapGlobalInfo.IsFirstAct() && !ClassicTooltips.UnlockAllInEditor(gameObject))
        {
            gameObject.SetActive(false);
        }
    }
}
