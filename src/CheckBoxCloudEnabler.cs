/*
 * Mirrors the Steam cloud-save setting in a UI toggle: it reads the current state each time the
 * object is enabled, and writes user changes back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckBoxCloudEnabler : MonoBehaviour
{
    Toggle toggle;

    /// <summary>
    /// True only while GetValue is pushing the stored state into the toggle.
    /// </summary>
    bool loadingFlag = false;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
    }

    void OnEnable()
    {
        GetValue();
    }
    void GetValue()
    {
        // Setting isOn raises the toggle's value-changed event, so the flag makes SetValue ignore
        // the echo and not write the value straight back.
        loadingFlag = true;
        toggle.isOn = ConnectionManager.SaveConnection.GetCloudState();
        loadingFlag = false;
    }

    public void SetValue(bool value)
    {
        if (loadingFlag) return;

        ConnectionManager.SaveConnection.SetCloudState(value);
    }
}
