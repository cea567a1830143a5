/*
 * On enable, hides objectToHide when the saved RunStateManager data for gameMode is an object
 * whose RunReset value is true; otherwise nothing changes.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class HideIfRunDontExists : MonoBehaviour
{
    [SerializeField] string gameMode;
    [SerializeField] GameObject objectToHide;
    void OnEnable()
    {
        if (WickedSaveManager.GetGameModeData("RunStateManager", gameMode) is JObject jobject && jobject.TryGetValue("RunReset", out var res) && (bool)res)
            objectToHide.SetActive(false);
        return;
    }
}
