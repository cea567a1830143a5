/*
 * Fills one achievement row from an AchievementData. It sets the localized title, description and
 * unlock hint (all keyed by the achievement's Name), the icon, the completion crown and a progress
 * count, then scales the three text sizes by the font-size slider. SetUp stores the data so
 * OnEnable can rebuild the row each time the object is re-enabled, which picks up new progress or
 * font settings. Base font sizes are captured on the first SetUp only, so repeated scaling never
 * compounds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lean.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class AchievementCell : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text achievementName;
    [SerializeField] private TMP_Text achievementDescription;
    [SerializeField] private TMP_Text progress;
    [SerializeField] private TMP_Text rank;
    [SerializeField] private Image complete;
    [SerializeField] private Image background;
    [SerializeField] private Sprite crown;
    [SerializeField] private Sprite onCompleteBackground;
    [SerializeField] private Sprite hiddenSprite;
    /// <summary>
    /// Starts white and is switched to green by SetComplete. SetUp calls SetComplete before
    /// SetProgress, so a completed achievement shows its count in green.
    /// </summary>
    private Color colorProgress = Color.white;

    public AchievementData data;

    /// <summary>
    /// -1 means the size has not been captured yet. SetUp records the authored size here once and
    /// always scales from it. For example, a 20pt name at slider 0.5 becomes 20 × 1.25 = 25 on
    /// every call, not 25 and then 31.25.
    /// </summary>
    float nameSize = -1;
    float descSize = -1;
    float progSize = -1;

    public void OnEnable()
    {
        AutoSetup();
    }

    public void SetUp(AchievementData achievement)
    {
        string achieveName = achievement.Name;
        // Logs the index and name when no title translation exists for the key, so missing
        // localization entries show up in the console.
        if (LeanLocalization.GetTranslationText("achTitle_" + achieveName) == null) { print(string.Format("{0} - {1}", achievement.Index, achievement.Name)); }
        SetName(LeanLocalization.GetTranslationText("achTitle_" + achieveName));
        SetIcon(achievement.Icon);
        SetComplete(achievement.Completed);

        string desc = LeanLocalization.GetTranslationText("achDesc_" + achieveName);
        desc += achievement.GetExtraTooltip();
        string unlock = LeanLocalization.GetTranslationText("achUnlock_" + achieveName);
        if (unlock != "")
        {
            desc += string.Format(" {0}", new ColoredText(unlock, ColorManager.Instance.GetKeyColor("gold")));
        }
        // Color tags are replaced after the gold unlock text is appended, so tags in the
        // description, extra tooltip and unlock text are all converted.
        SetDescription(ColorManager.Instance.ReplaceColorTags(desc));
        SetProgress(new ColoredText(achievement.Progress.ToString() + "/" + achievement.ProgressTotal.ToString(), colorProgress));
        data = achievement;

        if (nameSize == -1) { nameSize = achievementName.fontSize; }
        if (descSize == -1) { descSize = achievementDescription.fontSize; }
        if (progSize == -1) { progSize = progress.fontSize; }

        // Mathf.Lerp clamps the slider value to 0..1, giving a multiplier from 1x to 1.5x.
        achievementName.fontSize = nameSize * Mathf.Lerp(1, 1.5f, SliderFontSize.currentValue);
        achievementDescription.fontSize = descSize * Mathf.Lerp(1, 1.5f, SliderFontSize.currentValue);
        progress.fontSize = progSize * Mathf.Lerp(1, 1.5f, SliderFontSize.currentValue);


    }
    public void AutoSetup()
    {
        // data is a Unity Object, so this check is false both when it was never set and when the
        // asset has been destroyed.
        if (data)
        {
            SetUp(data);
        }
    }

    public void SetIcon(Sprite _new)
    {
        icon.sprite = _new;
    }
    public void SetName(string _name)
    {
        achievementName.text = _name;
    }
    public void SetDescription(string _description)
    {
        achievementDescription.text = _description;
    }
    public void SetProgress(string _progress)
    {
        // The progress and rank texts are optional, so a prefab may leave them unassigned.
        if (progress) { progress.text = _progress; }
    }
    public void SetRank(string value)
    {
        if (rank) { rank.text = value; }
    }
    public void SetComplete(bool _value)
    {
        if (_value)
        {
            complete.enabled = true;
            complete.sprite = crown;
            colorProgress = Color.green;
            background.sprite = onCompleteBackground;

        }
        else
        {
            complete.enabled = false;
        }
    }
}
