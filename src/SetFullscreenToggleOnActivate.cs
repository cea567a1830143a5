/*
 * Keeps a UI toggle in step with the "fullscreen" PlayerPrefs string that ScreenResolution also
 * writes, reading it on Start and on every enable and saving it, flushed at once, when the toggle
 * changes. Here a missing key reads as off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetFullscreenToggleOnActivate : MonoBehaviour
{
    [SerializeField] private ScreenResolution manager;
    [SerializeField] public Toggle MyToggle;
    private void Start()
    {
        if (MyToggle == null)
            return;

        bool saved = PlayerPrefs.GetString("fullscreen", "false").StartsWith("true");
        MyToggle.isOn = saved;
        // Added after isOn is set, so the initial sync does not write back.
        MyToggle.onValueChanged.AddListener(OnNativeToggleChange);
    }
    private void OnEnable()
    {
        if (MyToggle == null)
            return;

        MyToggle.isOn = PlayerPrefs.GetString("fullscreen", "false").StartsWith("true");
    }

    private void OnNativeToggleChange(bool value)
    {
        PlayerPrefs.SetString("fullscreen", value ? "true" : "false");
        PlayerPrefs.Save();
    }
}
