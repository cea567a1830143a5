/*
 * A pause and settings menu that persists across scenes and also serves as a static sound player.
 * Awake keeps only the first instance and builds a static map from sound type to clips. Start
 * waits one frame and applies first-run UI preferences once. It then opens and closes the menu so
 * the panels are initialised and left hidden. Open and Close share the static IsOpen flag, which
 * other code reaches through OpenPause and ClosePause.
 */
using Audio;
using Data;
using BRAVETOR.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AudioMenuOpener : MonoBehaviour
{

    [SerializeField] GameObject audioMenu;
    [SerializeField] GameObject inputMenu;
    [SerializeField] GameObject buttonsPanel;
    [SerializeField] GameObject heroPanel;
    [SerializeField] SFXData[] sounds;
    /// <summary>
    /// Static, so Play works without an instance reference; duplicate instances return from Awake
    /// before adding to it.
    /// </summary>
    static Dictionary<SoundType, AudioClip[]> SoundTypeToAudioClips = new Dictionary<SoundType, AudioClip[]>();
    public static AudioMenuOpener Instance;
    public static bool IsOpen;

    private void Awake() {
        // Only the first instance survives; a later duplicate is destroyed before it touches any
        // static state.
        if (Instance) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        foreach (var sound in sounds) {
            SoundTypeToAudioClips[sound.Type] = sound.AudioClips;
        }
    }


    private IEnumerator Start() {
        // Waits one frame so the Start methods of objects loaded alongside run before prefs are
        // read and the menu is toggled.
        yield return null;
        // The key works as a first-run flag: options are applied only while it reads 0, and it is
        // set to 1 straight after.
        if (PlayerPrefs.GetInt("SteamDeckFirstTry", 0) == 0) { // no first try detected
            if (Application.isMobilePlatform) {
                MobileOptions();
            }
            else {
                PCOptions();
            }
            PlayerPrefs.SetInt("SteamDeckFirstTry", 1);
        }
        // Opening then closing runs the resolution and vsync text updates once, and still ends
        // with IsOpen false and every panel hidden.
        Open();
        Close();
    }



    public static void OpenPause() {
        Instance.Open();
    }

    public void Open() {
        IsOpen = true;
        // The object outlives scene loads, so each open points the canvas at the current scene's
        // main camera.
        GetComponent<Canvas>().worldCamera = Camera.main;
        GetComponent<Canvas>().sortingLayerName = "Foreground";

        HelperExtras.Pause();
        audioMenu.SetActive(true);

        transform.GetComponent<ScreenResolution>().UpdateScreenRes();
        transform.GetComponent<VsyncFpsType>().UpdateText();
    }


    public static void ClosePause() {
        Instance.Close();
    }
    public void Close() {
        IsOpen = false;
        HelperExtras.Unpause();
        audioMenu.SetActive(false);

        inputMenu.SetActive(false);
        buttonsPanel.SetActive(false);
        heroPanel.SetActive(false);

    }

    public static void Play(SoundType soundType) {
        // An unregistered sound type plays nothing. Random.Range's upper bound is exclusive, so 3
        // clips give index 0, 1 or 2.
        if (SoundTypeToAudioClips.TryGetValue(soundType, out var clips)) {
            SoundManager.Play(clips[Random.Range(0, clips.Length)], AudioVolumes.ShopVolume, false);
        }
    }
    public static void PlayDirect(AudioClip clip) {
        SoundManager.Play(clip, AudioVolumes.ShopVolume, false);
    }


    void SteamDeckOptions() {
        // enable tooltip size extra
        PlayerPrefs.SetInt(PauseGenericToogleOption.TooltipSizeExtraPref, 1);
        PlayerPrefs.SetInt("ReducedUIEnabled", 0);
        ScreenResolution.SetSteamDeckConfig();
    }

    /// <summary>
    /// Mobile only turns reduced UI off, while PC turns the extra tooltip size off and reduced UI
    /// on.
    /// </summary>
    void MobileOptions() {
        PlayerPrefs.SetInt("ReducedUIEnabled", 0);
    }
    void PCOptions() {
        // disable tooltip size extra
        PlayerPrefs.SetInt(PauseGenericToogleOption.TooltipSizeExtraPref, 0);
        PlayerPrefs.SetInt("ReducedUIEnabled", 1);
    }

}
