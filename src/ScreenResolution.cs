/*
 * Keeps a list of allowed resolutions and applies the selected one with Screen.SetResolution,
 * saving the choice and the fullscreen flag to PlayerPrefs. Start loads the saved values and only
 * then subscribes the fullscreen toggle. Stepping through the list, toggling fullscreen and the
 * Steam Deck setup all go through UpdateScreenRes, which reads the current array entry, applies
 * it, shows it as text and saves it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using JetBrains.Annotations;
using UnityEngine.EventSystems;
using Lean.Localization;
using DG.Tweening;
using Steamworks;

    public class ScreenResolution : MonoBehaviour
    {
        /// <summary>
        /// Serializable, so entries can be edited in the Inspector as the gameResolutions array.
        /// </summary>
        [System.Serializable]
        public class Resolutions
        {
            public int width;
            public int height;
        }

        public Resolutions[]   gameResolutions;
        public TMP_Text        resolutionText;

        /// <summary>
        /// Index into gameResolutions; NextResolution and PrevResolution wrap it so it stays within
        /// 0..Length-1.
        /// </summary>
        private              int              resolutionIndex = 0;
        private              int              actualW         = 1920, actualH = 1080;
        public               bool             fullscreen      = true;
        /// <summary>
        /// Set in Awake so the static SetSteamDeckConfig can reach a component; the last one to
        /// awaken is the one it uses.
        /// </summary>
        private static       ScreenResolution instance;
        public               Toggle           ToggleFullScreen;

        private void Awake()
        {
            instance = this;
        }

        public void Start()
        {
            LoadRes();

            // Added after LoadRes, so setting ToggleFullScreen.isOn during loading does not call
            // SetFullscreen back.
            ToggleFullScreen.onValueChanged.AddListener(SetFullscreen);
        }

        private void OnDestroy()
        {
            if (ToggleFullScreen != null)
                ToggleFullScreen.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Width and height come from the array entry, so a size set by ChangeRes or read from
        /// PlayerPrefs is replaced here; an empty gameResolutions throws.
        /// </summary>
        public void UpdateScreenRes()
        {
            actualW = gameResolutions[resolutionIndex].width;
            actualH = gameResolutions[resolutionIndex].height;

            Screen.SetResolution(actualW, actualH, fullscreen);
            resolutionText.text =  actualW + "x" + actualH;
            SaveRes();
        }

        public void SetFullscreen(bool _value)
        {
            fullscreen = _value;
            UpdateScreenRes();
        }

        public void ToggleFullscren()
        {
            fullscreen = !fullscreen;
            UpdateScreenRes();
        }

        /// <summary>
        /// Applies any size without touching resolutionIndex, so the next Next/Prev call steps from
        /// the old index.
        /// </summary>
        public void ChangeRes(int _w, int _h)
        {
            actualW = _w;
            actualH = _h;
            Screen.SetResolution(actualW, actualH, fullscreen);
            resolutionText.text =  actualW + "x" + actualH;
            SaveRes();
        }
        public void NextResolution()
        {
            resolutionIndex++;
            // With 4 entries, index 3 becomes 4 and wraps to 0.
            if (resolutionIndex >= gameResolutions.Length)
                resolutionIndex = 0;

            UpdateScreenRes();
        }

        public void PrevResolution()
        {
            resolutionIndex--;
            // From 0 it becomes -1 and wraps to Length-1.
            if (resolutionIndex < 0)
                resolutionIndex = gameResolutions.Length - 1;
       
            UpdateScreenRes();
        }

        public void SaveRes()
        {
            PlayerPrefs.SetInt("ResIndex", resolutionIndex);
            PlayerPrefs.SetInt("ResW",      actualW);
            PlayerPrefs.SetInt("ResH",      actualH);
            // Stored as text; LoadRes and SetFullscreenToggleOnActivate treat it as on when it
            // starts with "true".
            PlayerPrefs.SetString("fullscreen", fullscreen ? "true" : "false");
        }

        public void LoadRes()
        {
            // The ResIndex key marks a previous save; without it, index 0 and fullscreen true are
            // applied.
            if (PlayerPrefs.HasKey("ResIndex"))
            {
                resolutionIndex = PlayerPrefs.GetInt("ResIndex", resolutionIndex);
                actualW = PlayerPrefs.GetInt("ResW", actualW);
                actualH = PlayerPrefs.GetInt("ResH", actualH);
                fullscreen = PlayerPrefs.GetString("fullscreen", "true").StartsWith("true");

                ToggleFullScreen.isOn = fullscreen;
            }
            UpdateScreenRes();
        }

        public static void SetSteamDeckConfig()
        {
            if (instance == null)
                return;

            // Chooses the last entry of gameResolutions; does nothing if no instance has awakened.
            instance.resolutionIndex = instance.gameResolutions.Length - 1;
            instance.UpdateScreenRes();
        }
    } 
