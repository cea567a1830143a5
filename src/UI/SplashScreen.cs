/*
 * Loading screen whose slider follows the progress values WickedSaveManager reports through
 * OnLoadUpdate. Other code can set its label through ChangeWhatIsLoading.
 */
using Heroes;
using MoreMountains.Feedbacks;
using Party;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI
{
    public class SplashScreen : MonoBehaviour
    {
        [SerializeField] private Slider slider;
        [SerializeField] private TMP_Text whatIsLoadingText;
        public static SplashScreen Instance;

        private void Awake()
        {
            // The instance that wakes most recently becomes the static target, and the slider
            // starts empty.
            Instance = this;

            slider.value = 0;
        }

        private void OnEnable()
        {
            WickedSaveManager.OnLoadUpdate += LoadUpdate;
        }

        private void OnDisable()
        {
            WickedSaveManager.OnLoadUpdate -= LoadUpdate;
        }

        private void LoadUpdate(float value)
        {
            slider.value = value;
        }

        public static void ChangeWhatIsLoading(string text)
        {
            // Without a splash screen in the scene, the text update is dropped.
            if (!Instance) return;
            
            Instance.whatIsLoadingText.text = text;
        }
    }
}
