/*
 * Builds localized skill text and adds it as cells to a SideToolTipManager's panels. Resolve turns
 * a key into a title, cooldown and description, filling in attribute values when an
 * AttributeController is given. The Show methods then instantiate the panel's SkillPreset under
 * the matching content transform, after checking that the panel and preset are assigned.
 */
using Lean.Localization;
using UnityEngine;

public class SkillTooltipPresenter : MonoBehaviour
{
    [SerializeField] SideToolTipManager sidePanel;

    /// <summary>
    /// Set in Awake, so the most recently awakened presenter is the one returned.
    /// </summary>
    public static SkillTooltipPresenter Instance { get; private set; }

    void Awake() => Instance = this;

    public struct SkillData
    {
        public string Title, Cooldown, Description;
    }

    public SkillData Resolve(string key, AttributeController att = null, string variant = "", bool locked = false)
    {
        string title = LeanLocalization.GetTranslationText("skillTitle_" + key, variant);
        string cd    = LeanLocalization.GetTranslationText("skillCd_" + key, variant, "");
        string desc  = LeanLocalization.GetTranslationText("skillDesc_" + key, variant);
        // Locked skills get sprite 10 and the lvl3 translation, followed by " - ", in front of the
        // title.
        string lock_ = locked ? "<sprite=10> " + LeanLocalization.GetTranslationText("lvl3") + " - " : string.Empty;

        return new SkillData
        {
            Title       = lock_ + Parse(title, att),
            Cooldown    = Parse(cd, att),
            Description = Parse(desc, att)
        };
    }

    public void ShowSkill(SkillData data)
    {
        if (!EnsureReady()) return;
        AddCell(data, sidePanel.Skills.content);
    }

    public void ShowPet(SkillData data)
    {
        if (!EnsureReady()) return;
        AddCell(data, sidePanel.Pets.content);
        // Pets get a pet tooltip as well as the cell.
        sidePanel.CreatePetTooltip(data.Title, data.Cooldown, data.Description, string.Empty);
    }

    public void ShowInMain(SkillData data)
    {
        if (!EnsureReady()) return;
        AddCell(data, sidePanel.MainProfile.content);
    }

    string Parse(string text, AttributeController att)
    {
        // Null text becomes empty; without an AttributeController the text is returned unparsed.
        if (string.IsNullOrEmpty(text) || att == null) return text ?? string.Empty;
        return TooltipTextFormatting.ParseAttributeValue(text, att);
    }

    void AddCell(SkillData data, Transform parent)
    {
        // Each call adds a new cell; its scale is reset to one and the object is tracked in
        // statusList.
        var go = Instantiate(sidePanel.SkillPreset.gameObject, parent);
        var cell = go.GetComponent<TooltipCell>();
        cell.ChangeVisualText(data.Title, data.Cooldown, data.Description, string.Empty);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        sidePanel.statusList.Add(go);
        // Updates canvases at once, so the new cell's layout is current before the frame ends.
        Canvas.ForceUpdateCanvases();
    }

    bool EnsureReady()
    {
        if (sidePanel == null)
        {
            Debug.LogWarning("[SkillTooltipPresenter] sidePanel is not assigned on " + gameObject.name);
            return false;
        }
        if (sidePanel.SkillPreset == null)
        {
            Debug.LogWarning("[SkillTooltipPresenter] SideToolTipManager.SkillPreset is not assigned");
            return false;
        }
        return true;
    }
}
