/*
 * Sets a static flag on wake that is true only when the save version is compatible and the map is
 * not on layer 0.
 */
using BRAVETOR.Levels;
using UnityEngine;

public class CanContinueController : MonoBehaviour
{
    public static bool CanContinue;

    void Awake()
    {
        if (!SaveVersion.Instance.IsCompatibleVersion() || MapGlobalInfo.IsLayer0())
        {
            CanContinue = false;
            return;
        }
        CanContinue = true;
    }


}
