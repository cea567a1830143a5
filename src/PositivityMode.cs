/*
 * Keeps the pause-when-out-of-focus option in sync between PlayerPrefs,
 * GlobalOptions.PauseOutFocus and an optional UI toggle. It loads on every enable, and changes
 * through Toggle or the UI toggle are written back to both stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositivityMode : MonoBehaviour
{
    [SerializeField] public bool state;
    [SerializeField] public Toggle myToggle;

    private void Start()
    {
        LoadOption();
        if (myToggle)
        {
            myToggle.onValueChanged.AddListener(SetToggle);
        }
    }

    private void OnDestroy()
    {
        if (myToggle)
        {
            myToggle.onValueChanged.RemoveAllListeners();
        }
    }

    private void OnEnable()
    {
       
        // OnEnable runs before Start on the first activation, so this first load happens before
        // the toggle listener is attached.
        LoadOption();
    }

    public void Toggle()
    {
        state = !state;
        SaveOption();
    }

    public void SetToggle(bool value)
    {
        state = value;
        SaveOption();
        GlobalOptions.PauseOutFocus = state;
    }
    
    public void SaveOption()
    {
        GlobalOptions.PauseOutFocus = state;
        PlayerPrefs.SetInt("PauseOutFocus", state? 1 : 0);
        Debug.Log("save focus options");
    }

    public void LoadOption()
    {
        // The current state is the fallback, so without a saved key the inspector value stays.
        state = PlayerPrefs.GetInt("PauseOutFocus", state? 1 : 0) == 1;
        GlobalOptions.PauseOutFocus = state;
        if (myToggle != null)
        {
            myToggle.isOn = state;
        }
    }
}
