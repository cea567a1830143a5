/*
 * Keeps combat zoom in step between the PlayerPrefs key CombatZoom, GlobalOptions.CombatZoom and a
 * ToggleController, loading it on Start and on every enable.
 */
using UnityEngine;

public class SetZoomOnActivate : MonoBehaviour
{
    [SerializeField ] public bool       state;
    [SerializeField]  private ToggleController toggle;


    void Start()
    {
        LoadOption();
    }
    
    private void OnEnable()
    {
        LoadOption();
    }
    
    public void Toggle()
    {
        state = !state;
        toggle.SetState(state);
        GlobalOptions.CombatZoom = state;
        SaveOption();
    }

    public void SaveOption()
    {
        PlayerPrefs.SetInt("CombatZoom", state ? 1 : 0);
    }

    public void LoadOption()
    {
        // If the key was never saved, nothing is pushed, so GlobalOptions and the toggle keep
        // their current values.
        if(PlayerPrefs.HasKey("CombatZoom"))
        {
        state = PlayerPrefs.GetInt("CombatZoom", state ? 1 : 0) == 1;
        toggle.SetState(state);
        GlobalOptions.CombatZoom = state;
        }
    }
}
