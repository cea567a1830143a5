/*
 * Stores a restore-achievements option under "SteamRestore" and mirrors it to the cloud save
 * state, a ToggleController display and an optional UI toggle. Turning it on through the UI toggle
 * also reloads achievements and unlocks zones tied to them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestoreSteamAchievementsMenuToogle : MonoBehaviour
{
    [SerializeField] public bool state;
    [SerializeField] ToggleController toggle;
    public Toggle myToggle;

    private void Start()
    {
        LoadOption();
        if (myToggle)
        {
            myToggle.onValueChanged.AddListener(SetToggle);
        }
    }

    private void OnEnable()
    {
        LoadOption();
    }

    private void OnDestroy()
    {
        if (myToggle)
        {
            myToggle.onValueChanged.RemoveAllListeners();
        }
    }
    
    /// <summary>
    /// Toggle flips and saves the option without the reload that SetToggle runs.
    /// </summary>
    public void Toggle()
    {
        state = !state;
        toggle.SetState(state);
        SaveOption();
    }

    private static void RestoreAchievs()
    {
        AchievementManager.Instance?.LoadSteamAchieves(0);
        ZonesManager.Instance?.UnlockThroughAchievement();
    }


    void SetToggle(bool value)
    {
        state = value;
        toggle.SetState(state);
        SaveOption();
        // Only switching on runs the reload; switching off undoes nothing.
        if (state)
        {
            AchievementManager.Instance?.LoadSteamAchieves(0);
            ZonesManager.Instance?.UnlockThroughAchievement();
        }
    }
    
    public void SaveOption()
    {
        WickedCloudSave.SetCloudState(state);
        PlayerPrefs.SetInt("SteamRestore", state ? 1 : 0);
    }

    public void LoadOption()
    {
        // Without a saved key the serialized state is kept.
        state = PlayerPrefs.GetInt("SteamRestore", state? 1 : 0) == 1;
        WickedCloudSave.SetCloudState(state);
        toggle.SetState(state);

        if (myToggle)
        {
            // Once Start has attached the listener, a change here raises onValueChanged and runs
            // SetToggle, including the reload when the loaded state is on.
            myToggle.isOn = state;
        }
    }
}
