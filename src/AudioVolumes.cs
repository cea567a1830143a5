/*
 * Holds the global volume levels in static fields and syncs them with PlayerPrefs on Start. A
 * missing key is written with the field's default, and an existing key overwrites the field. The
 * loaded music volume is then applied to MusicManager.
 */
using System;
using UnityEngine;

public class AudioVolumes : MonoBehaviour
{
    public static float MusicVolume = 0.2f;
    public static float EffectVolume = 0.2f;
    public static float ShopVolume = 0.2f;
    public static float BardVolume = 0.1f;
    public static Action OnAnyChange;


    /// <summary>
    /// Must run before AudioPanelUI.Start, otherwise the sliders show the defaults rather than the
    /// stored values.
    /// </summary>
    void Start() {
        if(!PlayerPrefs.HasKey("MusicVolume")) {
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        }
        else {
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
        }

        if(!PlayerPrefs.HasKey("EffectVolume")) {
            PlayerPrefs.SetFloat("EffectVolume", EffectVolume);
        }
        else {
            EffectVolume = PlayerPrefs.GetFloat("EffectVolume");
        }

        if(!PlayerPrefs.HasKey("ShopVolume")) {
            PlayerPrefs.SetFloat("ShopVolume", ShopVolume);
        }
        else {
            ShopVolume = PlayerPrefs.GetFloat("ShopVolume");
        }
        if(!PlayerPrefs.HasKey("BardVolume")) {
            PlayerPrefs.SetFloat("BardVolume", BardVolume);
        }
        else {
            BardVolume = PlayerPrefs.GetFloat("BardVolume");
        }
        // Update music
        Audio.MusicManager.SetVolume(MusicVolume, 0);
    }



    /// <summary>
    /// Any VolumeType without its own case falls back to the effect volume.
    /// </summary>
    public static float GetVolumeByType(VolumeType type) {
        return type switch {
            VolumeType.MusicVolume => MusicVolume,
            VolumeType.EffectVolume => EffectVolume,
            VolumeType.ShopVolume => ShopVolume,
            VolumeType.BardVolume => BardVolume,
            _ => EffectVolume
        };
    }
}
