/*
 * Persists one on/off option in PlayerPrefs under optionKey and shows it either through a Toggle
 * or, when no Toggle is assigned, by showing or hiding a marker object. Every change saves the
 * option and raises the static OnToggleChange event. GetOption lets other code read any such key
 * without an instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PauseGenericToogleOption : MonoBehaviour
{
    [SerializeField] private string optionKey = "ChangeMe";
    [SerializeField] private bool startingState;
    [SerializeField] private GameObject marker;
    public Toggle genericToggle;
    private bool state;
    public static event Action OnToggleChange;

    public static string ShopHotkeys = "ShopHotkeys";
    public static string TooltipSizeExtraPref = "TooltipSizeExtraPref";

    private void Awake()
    {
        // Removing the listener before adding it keeps a repeated Awake from registering SetToggle
        // twice.
        genericToggle?.onValueChanged.RemoveListener(SetToggle);
        genericToggle?.onValueChanged.AddListener(SetToggle);
    }
    private void OnDestroy()
    {
        genericToggle?.onValueChanged.RemoveAllListeners();
    }
    private void OnEnable()
    {
        LoadOption();
    }

    public void Toggle()
    {
        state = !state;
        if (genericToggle == null)
        {
            // Only the marker path updates visuals here; with a Toggle assigned, state flips
            // without changing isOn.
            marker.SetActive(state);
        }

        SaveOption();
        OnToggleChange?.Invoke();
    }

    private void SetToggle(bool value)
    {
        state = value;
        SaveOption();
        OnToggleChange?.Invoke();

    }

    private void SaveOption()
    {
        PlayerPrefs.SetInt(optionKey, state ? 1 : 0);
    }

    private void LoadOption()
    {
        // A missing key is written as 0, so an option that was never saved loads as off.
        if (!PlayerPrefs.HasKey(optionKey))
        {
            PlayerPrefs.SetInt(optionKey, 0);
        }

        state = PlayerPrefs.GetInt(optionKey) == 1;
        if (genericToggle != null)
        {
            genericToggle.isOn = state;
        }
        else
        {
            marker.SetActive(state);
        }
    }

    public static bool GetOption(string optionToogleKey)
    {
        // Defaults to 1, so this returns true for a key that has never been written.
        return PlayerPrefs.GetInt(optionToogleKey, 1) == 1;
    }
}
