/*
 * Scene-persistent event hub for notification alerts. Other code calls the Raise methods to fire
 * the matching parameterless event, and listeners subscribe to those events; with no subscribers a
 * raise does nothing. It also keeps a flag for a pending achievement notification. The flag is
 * read from AchievementManager at the end of the first frame and written back through
 * HasAchievNotif.
 */
using UnityEngine;

namespace Game.Notifications
{
    public class NotificationAlertManager : MonoBehaviour
    {
        #region Singleton

        public static NotificationAlertManager instance { get; private set; } // Singleton
        private bool hasAchievNotification;

        private void Awake()
        {
            // The first instance wins. A later one logs a warning and destroys its whole
            // GameObject, returning before it can overwrite the static reference.
            if (instance != null && instance != this)
            {
                Debug.LogWarning("NotificationAlertManager duplicado detectado.");
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private System.Collections.IEnumerator Start()
        {
            // Waiting for the end of the frame lets every Start of the first frame run before
            // AchievementManager is queried.
            yield return new WaitForEndOfFrame();
            hasAchievNotification = GetAchievNotStatus();
        }

        #endregion

        #region Events

        public event System.Action OnTokensChanged;
        public event System.Action OnDreekSkillChanged;
        public event System.Action OnSynergyUnlocked;
        public event System.Action OnLevel2Unlocked;
        public event System.Action OnLevel3Unlocked;

        public event System.Action SecondBagItem;
        public event System.Action Zone2Unlocked;
        public event System.Action Zone3Unlocked;
        public event System.Action Zone4Unlocked;
        public event System.Action Zone5Unlocked;
        public event System.Action AchievUnlocked;

        #endregion

        #region Methods

        /// <summary>
        /// Sets the local flag and passes the same value to AchievementManager to be saved.
        /// </summary>
        public void HasAchievNotif(bool value)
        {
            hasAchievNotification = value;
            AchievementManager.Instance.SetNotificationSaveState(value);
        }
        
        /// <summary>
        /// Queries AchievementManager on every call instead of returning the cached flag.
        /// </summary>
        public bool GetAchievNotStatus()
        {
            return AchievementManager.Instance.HasNotification();
        }
            

        public void RaiseTokenChanged() => OnTokensChanged?.Invoke();
        public void RaiseDreekSkillEvent() => OnDreekSkillChanged?.Invoke();
        public void RaiseSynergyUnlockEvent() => OnSynergyUnlocked?.Invoke();
        public void RaiseAchievUnlocked() => AchievUnlocked?.Invoke();
        public void RaiseLevel2Unlocked() => OnLevel2Unlocked?.Invoke();
        public void RaiseLevel3Unlocked() => OnLevel3Unlocked?.Invoke();
        public void RaiseSecondBagItem() => SecondBagItem?.Invoke();
        public void RaiseZone2Unlocked() => Zone2Unlocked?.Invoke();
        public void RaiseZone3Unlocked() => Zone3Unlocked?.Invoke();
        public void RaiseZone4Unlocked() => Zone4Unlocked?.Invoke();
        public void RaiseZone5Unlocked() => Zone5Unlocked?.Invoke();

        #endregion
    }
}
