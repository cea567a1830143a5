/*
 * Menu panel whose play button loads a configured scene through LevelLoader and plays an optional
 * click clip at the shop volume.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MenuWindow : MonoBehaviour
    {
        [SerializeField] protected AudioClip audioClip;
        [SerializeField] private Button playButton;
        [SerializeField] protected string sceneName;

        private void Awake()
        {
            if (playButton != null)
            {
                playButton.onClick.AddListener(LoadScene);
            }
        }

        protected virtual void LoadScene()
        {
            LevelLoader.Instance.GoToScene(sceneName);

            if (audioClip)
            {
                Audio.SoundManager.Play(audioClip, AudioVolumes.ShopVolume);
            }
        }

        /// <summary>
        /// Lets other code or UnityEvents trigger the same path as the button, including any
        /// override of LoadScene.
        /// </summary>
        public void ManualLoad()
        {
            LoadScene();
        }
    }
}
