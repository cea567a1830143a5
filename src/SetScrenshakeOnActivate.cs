/*
 * Loads the screenshake option from the PlayerPrefs key Screenshake, on by default, and pushes it
 * to GlobalOptions.Screenshake and both toggles. Changes from the UI toggle are saved. The
 * listener is attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetScrenshakeOnActivate : MonoBehaviour
{
    [SerializeField ] public bool       state;
    [SerializeField ]
    private ToggleController toggle;
    public Toggle myToggle;

    private void Awake()
    {
        // Awake runs before the first OnEnable, so setting isOn here happens before the listener
        // exists and does not call SetToggle.
        LoadOption();
    }
    private void OnEnable()
    {
        if (myToggle)
        {
            myToggle.onValueChanged.AddListener(SetToggle);
        }
    }
    private void OnDisable()
    {
        if (myToggle)
        {
            myToggle.onValueChanged.RemoveListener(SetToggle);
        }
    }

    public void SetToggle(bool value)
    {
        state = value;
        if (toggle)
        {
            toggle.SetState(state);
        }
        GlobalOptions.Screenshake = state;
        SaveOption();
    }

    public void SaveOption()
    {
        PlayerPrefs.SetInt("Screenshake", state ? 1 : 0);
    }

    public void LoadOption()
    {
        state = PlayerPrefs.GetInt("Screenshake", 1) == 1;
        if (toggle)
        {
            toggle.SetState(state);
        }
        if (myToggle)
        {
            myToggle.isOn = state;
        }
        GlobalOptions.Screenshake = state;
    }
}
