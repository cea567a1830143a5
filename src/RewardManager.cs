/*
 * Queues unlock rewards and shows them one at a time in a popup panel. Each AddReward method
 * builds a RewardData whose Name and Description are passed through localization, appends it, and
 * opens the overlay if a RewardContextTrigger allows it. OpenRewardOverlay shows the panel and the
 * first reward. Later button presses or escape go through SetReward, which waits out a cooldown
 * between rewards and, once the queue is empty, closes the panel and restores the earlier UI
 * selection.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class RewardManager : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    /// <summary>
    /// Seconds after a reward appears before a press can move on; during them canSkipCoroutine is
    /// false.
    /// </summary>
    [SerializeField] private float cooldownToSkip = 1;
    [SerializeField] private List<RewardData> rewards;
    [SerializeField] private Image displayIcon;
    [SerializeField] private List<Sprite> rankBannersRef = new List<Sprite>();
    [SerializeField] private List<Sprite> trophies = new List<Sprite>();
    [SerializeField] private TMP_Text displayName;
    [SerializeField] private TMP_Text displayDesc;
    [SerializeField] private BounceOnTrigger bounceTrigger;
    [SerializeField] private AudioClip rewardSfx;
    public static RewardManager Instance;

    private Coroutine coroutine;
    private bool canSkipCoroutine = true;
    /// <summary>
    /// Set by RewardContextTrigger; while false, rewards only queue up.
    /// </summary>
    public bool CanTriggerRewardHere;
    
    /// <summary>
    /// The UI selection saved on opening, restored when the last reward is dismissed.
    /// </summary>
    private GameObject currentSelected;
    
    public void Awake()
    {
        if (Instance && Instance != this)
        {
            // A duplicate removes only this component, so the first instance stays the singleton.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // Any button press on any device moves through the rewards; SetReward ignores it while the
        // panel is hidden.
        InputSystem.onAnyButtonPress.Call(SetReward);
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        if (InputManager.EscapePressed())
        {
            SetReward();
        }
    }

    public void AddRewardAchievement(AchievementData _data)
    {
        // Achievements that unlock nothing add no reward.
        if (_data.ItemUnlock.IsEmpty())
        {
            return;
        }
        RewardData tmpData = new RewardData
        {
            Sprite = _data.Icon,
            Name = "achTitle_"+_data.Name,
            Description = "achUnlock_"+_data.Name
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }
    
    public void AddRewardSkin(SkinData _data)
    {
        RewardData tmpData = new RewardData
        {
            Sprite = _data.GetHeroSkin(false),
            Name = string.Format("skinName_{0}{1}", _data.HeroID, _data.Index),
            Description = "skin_unlocked_text"
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }
    
    public void AddRewardRank()
    {
        RewardData tmpData = new RewardData
        {
            Sprite = rankBannersRef.SafeIndex(DuelRankManager.GetRankBracketNumber()),
            Name = LeanLocalization.GetTranslationText($"rankName_{DuelRankManager.CurrentRank}") + " " + ToRomanNumber(DuelRankManager.CurrentBracket),
            Description = "duel_rank_progress"
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }
    
    public void AddRewardIcon(int _index)
    {
        RewardData tmpData = new RewardData
        {
            Sprite = SkinManager.Instance.Icons[_index].Image,
            Name = "profile_icon_unlocked_title",
            Description = "profile_icon_unlocked"
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }

    public void AddRewardBorder(int _index)
    {
        RewardData tmpData = new RewardData
        {
            Sprite = SkinManager.Instance.Borders[_index].Image,
            Name = "profile_border_unlocked_title",
            Description = "profile_border_unlocked"
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }

    public void AddRewardZone(ZoneData _data)
    {
        RewardData tmpData = new RewardData
        {
            Sprite = _data.Banner,
            Name = _data.Name.Replace(" ", "").ToLower(),
            Description = "New Zone Unlocked!"
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }

    public void AddRewardTrophy(int _rank)
    {
        RewardData tmpData = new RewardData
        {
            Sprite = trophies.SafeIndex(_rank),
            Name =  "reward_trophy_title",
            Description = "reward_trophy_description"
        };
        rewards.Add(tmpData);
        if (CanTriggerRewardHere)
            OpenRewardOverlay();
    }
    
    public bool IsShowing()
    {
        return panel.activeInHierarchy;
    }

    public void SetReward(InputControl control)
    {
        SetReward();
    }
    
    public void SetReward()
    {
        // Presses do nothing while the panel is closed or during the cooldown.
        if (!panel || !panel.activeInHierarchy)
            return;

        if(!canSkipCoroutine)
            return;
        
        // An empty queue means the last reward was dismissed: the panel closes and focus returns
        // to the saved selection.
        if (rewards.Count <= 0)
        {
            panel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(currentSelected);
            return;
        }

        canSkipCoroutine = false;

        if (rewardSfx)
        {
            SoundManager.Play(rewardSfx, AudioVolumes.ShopVolume);
        }
        // The head of the queue is shown and removed, so rewards appear in the order added. With
        // two queued, opening shows the first, a press after the cooldown (1 second by default)
        // shows the second, and the next press after that closes the panel.
        displayIcon.sprite = rewards[0].Sprite;
        displayName.text = LeanLocalization.GetTranslationText(rewards[0].Name);
        displayDesc.text = LeanLocalization.GetTranslationText(rewards[0].Description);
        
        rewards.RemoveAt(0);
        bounceTrigger.AnimateBounce(false);

        // Stopping the old timer first keeps a single cooldown running, so the newest reward
        // always gets its full wait.
        if (coroutine != null)
            StopCoroutine(coroutine);
        coroutine = StartCoroutine(CooldownToSkip());
    }

    private IEnumerator CooldownToSkip()
    {
        yield return new WaitForSeconds(cooldownToSkip);
        canSkipCoroutine = true;
    }
    
    public void OpenRewardOverlay()
    {
        // While the panel is hidden, the selection is saved even when the queue is empty, to restore it on close.
        if (!panel.activeInHierarchy)
            currentSelected = EventSystem.current.currentSelectedGameObject;
        
        
        // With nothing queued the panel stays closed.
        if (rewards.Count <= 0)
        {
            return;
        }
        panel.SetActive(true);
        // Clearing the selection leaves no UI element selected while rewards are shown.
        EventSystem.current.SetSelectedGameObject(null);
        SetReward();

        // If SetReward returned early because a cooldown was running, this restarts it, so a
        // reward arriving while the panel is open extends the wait.
        if (coroutine != null)
            StopCoroutine(coroutine);
        coroutine = StartCoroutine(CooldownToSkip());
    }

    private string ToRomanNumber(int rank)
    {
        return rank switch
        {
            1 => "I",
            2 => "II",
            3 => "III",
            4 => "IV",
            5 => "V",
            _ => "I",
        };
    }
}

[System.Serializable]
public class RewardData
{
    /// <summary>
    /// Shown as the reward icon; Name and Description go through localization when displayed.
    /// </summary>
    public Sprite Sprite;
    public string Name;
    public string Description;
}
