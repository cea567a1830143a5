/*
 * Fills the achievement detail page. SetPageWithData writes the localized title, description,
 * progress, first-time XP text, unlock reward and completed text for one achievement, then shows
 * or hides each block from that data. Enabling the page shows the WinNode01 achievement, and cells
 * reach SetPageWithData through the static Instance. Awake keeps the first instance, and any later
 * one destroys only its own component.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPageInCrownpendium : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private TMP_Text title;
    [SerializeField]
    private TMP_Text description;
    [SerializeField]
    private TMP_Text progressTitle;
    [SerializeField]
    private TMP_Text progressAmmount;
    [SerializeField]
    private Slider progressBar;
    [SerializeField]
    private TMP_Text firstTimeUnlockBonusText;//XP LEVEL Text
    [SerializeField]
    private TMP_Text unlockReward;
    [SerializeField]
    private TMP_Text completedText;

    private bool isCompleted;
    private bool isFirstTimeBonus;
    private bool haveProgressBar;
    private bool haveUnlockReward;

    public static AchievementPageInCrownpendium Instance;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void OnEnable()
    {
        SetPageWithData(AchievementManager.GetAchievement(AchievementCodes.WinNode01));
    }

    public void SetPageWithData(AchievementData _data)
    {
        icon.sprite = _data.Icon;
        title.text = LeanLocalization.GetTranslationText("achTitle_" + _data.Name);
        description.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("achDesc_" + _data.Name)) ?? "";
        progressTitle.text = LeanLocalization.GetTranslationText("svs_Progress");
        progressAmmount.text = new ColoredText(_data.Progress.ToString() + "/" + _data.ProgressTotal.ToString(), ColorManager.Instance.GetKeyColor("tough"));
        // Progress 3 of 10 shows "3/10" and sets the bar to 0.3; when ProgressTotal is 1 the whole
        // bar block is hidden further down.
        progressBar.value = (float)_data.Progress / (float)_data.ProgressTotal;
        firstTimeUnlockBonusText.text = $"{LeanLocalization.GetTranslationText("achFirstTime")} {new ColoredText($"{_data.XP}{LeanLocalization.GetTranslationText("accountXP")}", ColorManager.Instance.GetKeyColor("gold"))}";
        unlockReward.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("achUnlock_" + _data.Name));
        string extraTooltip = _data.GetExtraTooltip();
        completedText.text = LeanLocalization.GetTranslationText("achCompleted");

        isCompleted = _data.Completed;

        // A true global state for this index hides the first-time XP text.
        isFirstTimeBonus = AchievementManager.Instance.GetGlobalAchievementState(_data.Index);
        haveProgressBar = _data.ProgressTotal != 1;
        // An empty translation for the reward key hides the reward block.
        haveUnlockReward = unlockReward.text != "";

        // For an incomplete achievement with a non-empty extra tooltip, the completed text slot
        // shows that tooltip instead and stays visible.
        if (!isCompleted && extraTooltip != "")
        {
            completedText.text = extraTooltip;
        }

        firstTimeUnlockBonusText.gameObject.SetActive(!isFirstTimeBonus);
        progressBar.transform.parent.gameObject.SetActive(haveProgressBar);
        // The bar and reward are toggled through their parent objects, so their whole containers
        // appear or vanish with them.
        unlockReward.transform.parent.parent.gameObject.SetActive(haveUnlockReward);
        completedText.gameObject.SetActive(isCompleted || extraTooltip != "");
    }
}
