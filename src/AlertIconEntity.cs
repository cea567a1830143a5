/*
 * Shows and hides a notification icon, with each instance's type deciding what lights it up: a
 * one-time flag, a manager event, a zone flag, being enabled, or achievement state. Lighting an
 * icon also lights every alert in its ParentAlerts, and each of those recurses up its own
 * ParentAlerts. Hiding an icon hides a parent only once none of that parent's ChildAlerts is still
 * active. Achievement icons also share a static OnRemoveAlerts broadcast, so hiding the
 * achievements parent clears every subscribed HAS_ONE_ACHIEV icon at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Notifications;

public class AlertIconEntity : MonoBehaviour
{
    /// <summary>
    /// Appended to savekey to form the PlayerPrefs key for SHOWSTART_ONCE, so changing this string
    /// stops old stored keys from matching and those alerts show again.
    /// </summary>
    private static string debugShowOnce = "v2";
    public GameObject AlertIcon;
    public enum AlertType { TOKENCHANGED = 0, OnENABLE, NONE, UNLOCK_SHOPKEEPER, DREEK_SKILL, SYNERGY_UNLOCKED, LEVEL2_UNLOCKED, LEVEL3_UNLOCKED, SECOND_BAG_ITEM_RECEIVED, ZONEUNLOCK_2, ZONEUNLOCK_3, ZONEUNLOCK_4, ZONEUNLOCK_5, HAS_ONE_ACHIEV, PARENT_ACHIEV, SHOWSTART_ONCE };
    public AlertType type;
    public List<AlertIconEntity> ParentAlerts = new List<AlertIconEntity>();
    /// <summary>
    /// Kept separately from ParentAlerts: a child keeps a parent lit only if it is listed here on
    /// the parent, not just in its own ParentAlerts.
    /// </summary>
    public List<AlertIconEntity> ChildAlerts = new List<AlertIconEntity>();

    /// <summary>
    /// Makes AlertStart and AlertRemover no-ops when repeated, and is what parents read on their
    /// children before hiding themselves.
    /// </summary>
    private bool isAlertActive;

    /// <summary>
    /// Static, so one invocation reaches every subscribed instance in the scene.
    /// </summary>
    public static Action OnRemoveAlerts;

    public string savekey;
    public bool DontShowTutorial = false;

    // Start is called before the first frame update
    void Start()
    {
        // Returning here skips every subscription below, so in tutorial mode such an alert never
        // reacts to events.
        if (DontShowTutorial && WickedSaveManager.CurrentGameMode == "Tutorial") return;

        // Shows the alert until AlertRemover writes the PlayerPrefs key; once the key exists the
        // method falls through, and no later branch matches this type, so nothing is shown.
        if(type == AlertType.SHOWSTART_ONCE)
        {
            if (!PlayerPrefs.HasKey(savekey + debugShowOnce))
            {
                AlertStart();
                return;
            }
        }
            

        // Event-driven types only subscribe here and show when the manager raises the event;
        // OnDestroy removes the same handlers.
        if (type == AlertType.TOKENCHANGED) //Token
        {
            NotificationAlertManager.instance.OnTokensChanged += AlertStart;
        }

        if(type == AlertType.DREEK_SKILL)
        {
            NotificationAlertManager.instance.OnDreekSkillChanged += AlertStart;
        }

        if (type == AlertType.SYNERGY_UNLOCKED)
        {
            NotificationAlertManager.instance.OnSynergyUnlocked += AlertStart;
        }

        if (type == AlertType.LEVEL2_UNLOCKED)
        {
            NotificationAlertManager.instance.OnLevel2Unlocked += AlertStart;
        }

        if (type == AlertType.LEVEL3_UNLOCKED)
        {
            NotificationAlertManager.instance.OnLevel3Unlocked += AlertStart;
        }

        if (type == AlertType.SECOND_BAG_ITEM_RECEIVED)
        {
            NotificationAlertManager.instance.SecondBagItem += AlertStart;
        }

        // A zone alert shows only if the flag for its zone exists and is true; AlertRemover sets
        // it back to false, so the alert stays hidden the next time Start runs.
        if (type == AlertType.ZONEUNLOCK_2)
        {
            if(ZonesManager.Instance.ZoneNotification.ContainsKey(ZoneId.Frost) && ZonesManager.Instance.ZoneNotification[ZoneId.Frost])
            {
                AlertStart();
            }            
        }

        if (type == AlertType.ZONEUNLOCK_3)
        {
            if(ZonesManager.Instance.ZoneNotification.ContainsKey(ZoneId.Deep) && ZonesManager.Instance.ZoneNotification[ZoneId.Deep])
            {
                AlertStart();
            }            
        }

        if (type == AlertType.ZONEUNLOCK_4)
        {
            if(ZonesManager.Instance.ZoneNotification.ContainsKey(ZoneId.Koiland) && ZonesManager.Instance.ZoneNotification[ZoneId.Koiland])
            {
                AlertStart();
            }            
        }

        if (type == AlertType.ZONEUNLOCK_5)
        {
            if(ZonesManager.Instance.ZoneNotification.ContainsKey(ZoneId.Dreek) && ZonesManager.Instance.ZoneNotification[ZoneId.Dreek])
            {
                AlertStart();
            }            
        }

        // Shown on Start and hidden again by OnDisable.
        if (type == AlertType.OnENABLE)
        {
            AlertStart();
        }

        if (type == AlertType.UNLOCK_SHOPKEEPER && MapGlobalInfo.IsFirstLayerOfAct2()) //Shopkeeper
        {
            AlertStart();
        }

        // Subscribes to the shared removal broadcast, slot changes and new unlocks, then sets its
        // initial state from the manager.
        if (type == AlertType.HAS_ONE_ACHIEV)
        {
            OnRemoveAlerts += NoAchievToSee;
            WickedSaveManager.OnSlotChanged += UpdateAchievStatus;


            NotificationAlertManager.instance.AchievUnlocked += AlertStart;
            if (NotificationAlertManager.instance.GetAchievNotStatus())
            {
                AlertStart();
            }
            else
            {
                AlertRemover();
            }
            
        }
        
    }
    /// <summary>
    /// Unsubscribes exactly the handlers that Start added for the same type.
    /// </summary>
    private void OnDestroy()
    {
        if (type == AlertType.TOKENCHANGED) //Token
        {
            NotificationAlertManager.instance.OnTokensChanged -= AlertStart;
        }

        if (type == AlertType.DREEK_SKILL)
        {
            NotificationAlertManager.instance.OnDreekSkillChanged -= AlertStart;
        }

        if (type == AlertType.SYNERGY_UNLOCKED)
        {
            NotificationAlertManager.instance.OnSynergyUnlocked -= AlertStart;
        }

        if (type == AlertType.LEVEL2_UNLOCKED)
        {
            NotificationAlertManager.instance.OnLevel2Unlocked -= AlertStart;
        }

        if (type == AlertType.LEVEL3_UNLOCKED)
        {
            NotificationAlertManager.instance.OnLevel3Unlocked -= AlertStart;
        }

        if (type == AlertType.SECOND_BAG_ITEM_RECEIVED)
        {
            NotificationAlertManager.instance.SecondBagItem -= AlertStart;
        }

        if(type == AlertType.HAS_ONE_ACHIEV)
        {
            NotificationAlertManager.instance.AchievUnlocked -= AlertStart;

            OnRemoveAlerts -= NoAchievToSee;
            WickedSaveManager.OnSlotChanged -= UpdateAchievStatus;
        }
    }

    private void OnDisable()
    {
        if (type == AlertType.OnENABLE)
        {
            AlertRemover();
        }
    }

    /// <summary>
    /// Unity calls this before Start on first activation and again on every re-enable; only the two
    /// achievement types react to it.
    /// </summary>
    private void OnEnable()
    {
        UpdateAchievStatus();
    }

    private void UpdateAchievStatus()
    {
        if (type == AlertType.PARENT_ACHIEV && ! AchievementManager.Instance.HasNotification())
        {
            AlertRemover();
        }
        if (type == AlertType.HAS_ONE_ACHIEV)
        {
            
            if (AchievementManager.Instance.HasNotification())
            {
                AlertStart();
            }
            else
            {
                AlertRemover();
            }
        }
    }

    /// <summary>
    /// Keeps the same tutorial gate as Start, because events subscribed earlier can still call
    /// this.
    /// </summary>
    public void AlertStart()
    {
        if (DontShowTutorial && WickedSaveManager.CurrentGameMode == "Tutorial") return;
        if (AlertIcon == null || isAlertActive) return;
        

        isAlertActive = true;
        AlertIcon.SetActive(true);
        // Recursion up the tree stops at any parent that is already active, because of its
        // isAlertActive guard.
        foreach (AlertIconEntity parentAlert in ParentAlerts)
        {
            parentAlert.AlertStart();
        }
        if (type == AlertType.HAS_ONE_ACHIEV )
        { 
            NotificationAlertManager.instance.HasAchievNotif(true);
        }

    }

    /// <summary>
    /// The guard makes a second removal do nothing, including the zone-flag reset and the
    /// PlayerPrefs write below.
    /// </summary>
    public void AlertRemover()
    {
        if (AlertIcon == null || !isAlertActive) return;

        isAlertActive = false;
        AlertIcon.SetActive(false);

        if (type == AlertType.ZONEUNLOCK_2) ZonesManager.Instance.ZoneNotification[ZoneId.Frost] = false;

        if (type == AlertType.ZONEUNLOCK_3) ZonesManager.Instance.ZoneNotification[ZoneId.Deep] = false;

        if (type == AlertType.ZONEUNLOCK_4) ZonesManager.Instance.ZoneNotification[ZoneId.Koiland] = false;

        if (type == AlertType.ZONEUNLOCK_5) ZonesManager.Instance.ZoneNotification[ZoneId.Dreek] = false;

        // This alert is already marked inactive, so it does not count itself. Example: parent P
        // lists A and B; removing A leaves B active, so P stays lit; removing B afterwards hides
        // P.
        foreach (AlertIconEntity parentAlert in ParentAlerts)
        {
            bool anyChildActive = false;

            foreach (AlertIconEntity childAlert in parentAlert.ChildAlerts)
            {
                if (childAlert != null && childAlert.isAlertActive)
                {
                    anyChildActive = true;
                    break;
                }
            }

            if (!anyChildActive)
            {
                // Recursive, so a grandparent is checked the same way once its child goes out.
                parentAlert.AlertRemover();

                // Reports that no achievement notification is left and broadcasts, so every
                // HAS_ONE_ACHIEV icon hides itself through NoAchievToSee.
                if (parentAlert.type == AlertType.PARENT_ACHIEV) //Achievements R
                {
                    NotificationAlertManager.instance.HasAchievNotif(false);

                    OnRemoveAlerts?.Invoke();
                }
            }
        }

        // Writing the key is what keeps Start from showing this alert again in later sessions.
        if(type == AlertType.SHOWSTART_ONCE)
        {
            PlayerPrefs.SetInt(savekey + debugShowOnce, 1);
        }
    }

    //Achievements Aux
    public void NoAchievToSee()
    {
        AlertRemover();
    }
    
    /// <summary>
    /// A click hides the icon and, through AlertRemover, can hide the parents it was keeping lit.
    /// </summary>
    public void OnPlayerClick()
    {
        AlertRemover();
    }
}
