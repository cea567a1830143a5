/*
 * Binds four volume sliders to the shared AudioVolumes values. Each slider starts at the current
 * value. When moved, it updates the static field, saves it under the same PlayerPrefs key
 * AudioVolumes loads from, and raises OnAnyChange.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AudioPanelUI : MonoBehaviour
{
    [SerializeField] Slider musicSlider;
    [SerializeField] Slider effectSlider;
    [SerializeField] Slider shopSlider;
    [SerializeField] Slider bardSlider;

    void Start() {
        // Each value is assigned before its listener is added, so the initial assignment neither
        // writes prefs nor raises OnAnyChange.
        musicSlider.value = Audio.MusicManager.Volume;
        musicSlider.onValueChanged.AddListener(volume => {
            // Music is the only channel pushed to a player immediately; the other sliders only
            // store the value and notify listeners.
            Audio.MusicManager.SetVolume(volume, 0);
            AudioVolumes.MusicVolume = volume;
            PlayerPrefs.SetFloat("MusicVolume", volume);
            AudioVolumes.OnAnyChange?.Invoke();
        });

        effectSlider.value = AudioVolumes.EffectVolume;
        effectSlider.onValueChanged.AddListener(volume => {
            AudioVolumes.EffectVolume = volume;
            PlayerPrefs.SetFloat("EffectVolume", volume);
            AudioVolumes.OnAnyChange?.Invoke();
        });


        shopSlider.value = AudioVolumes.ShopVolume;
        shopSlider.onValueChanged.AddListener(volume => {
            AudioVolumes.ShopVolume = volume;
            PlayerPrefs.SetFloat("ShopVolume", volume);
            AudioVolumes.OnAnyChange?.Invoke();
        });
        bardSlider.value = AudioVolumes.BardVolume;
        bardSlider.onValueChanged.AddListener(volume => {
            AudioVolumes.BardVolume = volume;
            PlayerPrefs.SetFloat("BardVolume", volume);
            AudioVolumes.OnAnyChange?.Invoke();
        });
    }
}
