/*
 * Binds a Toggle to a reduced-UI flag in PlayerPrefs, saving each change and raising the static
 * OnChanged event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReducedUIToogle : MonoBehaviour
{
    [SerializeField] private Toggle myToggle;
    public const string PrefKey = "ReducedUIEnabled";
    public static event Action OnChanged;

    private void Start() {
        // Load runs before the listener is added, so setting isOn from the saved value does not
        // save again or raise OnChanged.
        Load();
        myToggle.onValueChanged.AddListener(SetToggle);
    }
    
    void OnDestroy() {
        myToggle.onValueChanged.RemoveAllListeners();
    }
    private void SetToggle(bool value)
    {
        PlayerPrefs.SetInt(PrefKey, value ? 1 : 0);
        OnChanged?.Invoke();
    }
    private void Load() {
        myToggle.isOn = IsEnabled;
    }

    /// <summary>
    /// Reads as enabled when no value has been stored.
    /// </summary>
    public static bool IsEnabled => PlayerPrefs.GetInt(PrefKey, 1) == 1;
}
