/*
 * Displays one tooltip's four text parts (title, synergy, description, small) and, when classic
 * tooltips are off, forwards the same content to SideToolTipManager's side panel. Each SetUp
 * method stores the text as (simple, advanced) pairs, draws it through ChangeVisualText and then
 * dispatches by tooltip type. In classic mode the cell itself switches between simple and advanced
 * text whenever the advanced input changes, and text parts that are empty in both versions are
 * destroyed. Font sizes are scaled from the values captured in Awake by the global font-size
 * slider.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class TooltipCell : MonoBehaviour
{
    [SerializeField] protected TMP_Text title;
    [SerializeField] protected TMP_Text synergy;
    [SerializeField] protected TMP_Text description;
    [SerializeField] protected TMP_Text small;
    /// <summary>
    /// Pairs of (simple, advanced) text: Item1 is shown normally, and Item2 while the advanced
    /// input is held or advanced tooltips are on.
    /// </summary>
    [SerializeField] (string, string) titleRef;
    [SerializeField] (string, string) synergyRef;
    [SerializeField] (string, string) descriptionRef;
    [SerializeField] (string, string) smallRef;

    [SerializeField] public TooltipPreset Preset;
    [SerializeField] public GameObject statPrefab;

    /// <summary>
    /// Shared by all cells and raised with title and synergy for SHRINE tooltips in both modes.
    /// </summary>
    public static Action<string, string> OnShrineChanged;

    /// <summary>
    /// Set true only by the ref-text setups; the SetUpCell variants clear it, so Update stops
    /// switching text.
    /// </summary>
    bool textAllowsShift;

    /// <summary>
    /// Base sizes from Awake; ChangeVisualText always scales from these, so repeated calls don't
    /// compound.
    /// </summary>
    protected float titleSize;
    protected float synergySize;
    protected float descriptionSize;
    protected float smallSize;

    void Awake()
    {
        if (title) titleSize = title.fontSize;
        if (synergy) synergySize = synergy.fontSize;
        if (description) descriptionSize = description.fontSize;
        if (small) smallSize = small.fontSize;

        // Classic cells are made fully visible at once.
        if (ClassicTooltips.Enabled && TryGetComponent(out CanvasGroup cg))
            cg.alpha = 1f;
    }

    void Update()
    {
        if (!textAllowsShift) return;
        if (ClassicTooltips.Enabled) { UpdateClassicShift(); return; }
    }

    /// <summary>
    /// Tracks which pair item is shown, so text is rebuilt only on a change and not every frame.
    /// </summary>
    bool showingSimpleText = true;

    void UpdateClassicShift()
    {
        // Either the held input or the global toggle switches the cell to advanced text.
        bool advanced = ClassicInput.AdvancedHeld || TooltipManager.Instance.showAdvancedTooltips;
        if (advanced && showingSimpleText)
        {
            showingSimpleText = false;
            ChangeVisualText(titleRef.Item2, synergyRef.Item2, descriptionRef.Item2, smallRef.Item2);
        }
        else if (!advanced && !showingSimpleText)
        {
            showingSimpleText = true;
            ChangeVisualText(titleRef.Item1, synergyRef.Item1, descriptionRef.Item1, smallRef.Item1);
        }
    }

    void SetUpClassicRefText((string, string) _title, (string, string) _synergy, (string, string) _description, (string, string) _small)
    {
        textAllowsShift = true;
        showingSimpleText = true;
        // The refs must be set before ChangeVisualText, because its classic branch checks them to
        // decide which parts to destroy.
        titleRef = _title; synergyRef = _synergy; descriptionRef = _description; smallRef = _small;
        ChangeVisualText(_title.Item1, _synergy.Item1, _description.Item1, _small.Item1);
    }

    public void CleanUpFields()
    {
        if (title) title.text = "";
        if (synergy) synergy.text = "";
        if (description) description.text = "";
        if (small) small.text = "";
    }

    public void SetUpCell(string _title, string _synergy, string _description, string _small, SideToolTipManager.SideToolTipType type)
    {
        textAllowsShift = false;
        // Both items are the same, so this text has no advanced variant.
        titleRef = new(_title, _title);
        synergyRef = new(_synergy, _synergy);
        descriptionRef = new(_description, _description);
        smallRef = new(_small, _small);
        ChangeVisualText(_title, _synergy, _description, _small);

        // Classic tooltips never reach the side panel; only the shrine event still fires.
        if (ClassicTooltips.Enabled)
        {
            if (type == SideToolTipManager.SideToolTipType.SHRINE) OnShrineChanged?.Invoke(_title, _synergy);
            return;
        }
        if (type == SideToolTipManager.SideToolTipType.DONTSHOW) return;
        if (type == SideToolTipManager.SideToolTipType.SKILL) { SideToolTipManager.Instance.CreateSkillTooltip(_title, _synergy, _description, _small); return; }
        if (type == SideToolTipManager.SideToolTipType.ITEMSKILL) { SideToolTipManager.Instance.CreateItemSkillTooltip(_title, _synergy, _description, _small); return; }
        if (type == SideToolTipManager.SideToolTipType.PETS) { SideToolTipManager.Instance.CreatePetTooltip(_title, _synergy, _description, _small); return; }
        if (type == SideToolTipManager.SideToolTipType.SHRINE) { OnShrineChanged?.Invoke(_title, _synergy); return; }
        if (type == SideToolTipManager.SideToolTipType.SYNERGIES)
        {
            StartCoroutine(SinergyRoutine(_title + "\n" + _synergy + "\n" + _description + "\n" + _small));
            return;
        }

        // Any other type becomes one combined cell of that type, followed by the small text again
        // as its own DEFAULTTYPE cell.
        SideToolTipManager.Instance.CreateTextCell(_title + "\n" + _synergy + "\n" + _description + "\n" + _small, type);
        SideToolTipManager.Instance.CreateTextCell(_small, SideToolTipManager.SideToolTipType.DEFAULTTYPE);
    }

    public void SetUpCellDreekSkill(string _title, string _synergy, string _description, string _small, SideToolTipManager.SideToolTipType type)
    {
        textAllowsShift = false;
        titleRef = new(_title, _title);
        synergyRef = new(_synergy, _synergy);
        descriptionRef = new(_description, _description);
        smallRef = new(_small, _small);
        ChangeVisualText(_title, _synergy, _description, _small);
        // DreekTooltipContext is cleared on both paths, and only after the side panel is filled
        // when classic is off.
        if (ClassicTooltips.Enabled) { TooltipManager.Instance.DreekTooltipContext = false; return; }
        SideToolTipManager.Instance.UpdateSinergiesDisplay(null);
        SideToolTipManager.Instance.CreateDeitySkillTooltip(_title, _synergy, _description, _small);
        TooltipManager.Instance.DreekTooltipContext = false;
    }

    public void SetUpCellDreekDesc(string _title, string _synergy, string _description, string _small, SideToolTipManager.SideToolTipType type)
    {
        textAllowsShift = false;
        titleRef = new(_title, _title);
        synergyRef = new(_synergy, _synergy);
        descriptionRef = new(_description, _description);
        smallRef = new(_small, _small);
        ChangeVisualText(_title, _synergy, _description, _small);
        if (ClassicTooltips.Enabled) { TooltipManager.Instance.DreekTooltipContext = false; return; }
        SideToolTipManager.Instance.UpdateSinergiesDisplay(null);
        SideToolTipManager.Instance.UpdateTitle(_title);
        // Synergy, description and small each become a separate DREEKSKILL cell under the updated
        // title.
        SideToolTipManager.Instance.CreateTextCell(_synergy, SideToolTipManager.SideToolTipType.DREEKSKILL);
        SideToolTipManager.Instance.CreateTextCell(_description, SideToolTipManager.SideToolTipType.DREEKSKILL);
        SideToolTipManager.Instance.CreateTextCell(_small, SideToolTipManager.SideToolTipType.DREEKSKILL);
        TooltipManager.Instance.DreekTooltipContext = false;
    }

    /// <summary>
    /// Waits for one end of frame before adding the combined cell and another before opening the
    /// side item panel, so the two steps land in different frames.
    /// </summary>
    IEnumerator SinergyRoutine(string value)
    {
        yield return new WaitForEndOfFrame();
        SideToolTipManager.Instance.CreateTextCell(value, SideToolTipManager.SideToolTipType.DEFAULTTYPE);
        yield return new WaitForEndOfFrame();
        SideToolTipManager.Instance.OpenSideToolTipItem();
    }

    public void SetUpRefText((string, string) _title, (string, string) _synergy, (string, string) _description, (string, string) _small)
    {
        // Classic mode keeps both texts on the cell itself; otherwise the advanced texts (Item2)
        // are joined with newlines into one side-panel cell.
        if (ClassicTooltips.Enabled) { SetUpClassicRefText(_title, _synergy, _description, _small); return; }
        textAllowsShift = true;
        titleRef = _title; synergyRef = _synergy; descriptionRef = _description; smallRef = _small;
        if (!SideToolTipManager.Instance.IsSynergyDisplaying()) SideToolTipManager.Instance.SynergyTooltipDisplay(false);
        SideToolTipManager.Instance.CreateTextCell(
            titleRef.Item2 + "\n" + synergyRef.Item2 + "\n" + descriptionRef.Item2 + "\n" + smallRef.Item2,
            SideToolTipManager.SideToolTipType.DEFAULTTYPE);
    }

    public void SetUpRefTextSinergy((string, string) _title, (string, string) _synergy, (string, string) _description, (string, string) _small)
    {
        if (ClassicTooltips.Enabled) { SetUpClassicRefText(_title, _synergy, _description, _small); return; }
        textAllowsShift = true;
        titleRef = _title; synergyRef = _synergy; descriptionRef = _description; smallRef = _small;
        // The refs are stored even when no side panel exists, since the early return comes after
        // them.
        if (!SideToolTipManager.Instance) return;
        if (!SideToolTipManager.Instance.IsSynergyDisplaying()) SideToolTipManager.Instance.SynergyTooltipDisplay(false);
        // This order sets the panel layout: synergy cell, skill tooltip from title and
        // description, separator in Skills, then the small text.
        SideToolTipManager.Instance.UpdateCurrentDisplay(SideToolTipManager.CurrentFocus.DESCRIPTION);
        SideToolTipManager.Instance.CreateTextCell(synergyRef.Item2, SideToolTipManager.SideToolTipType.SKILL);
        SideToolTipManager.Instance.CreateSinergySkillTooltip(titleRef.Item2, "", descriptionRef.Item2, "");
        SideToolTipManager.Instance.CreateSeparationBar(SideToolTipManager.Instance.Skills);
        SideToolTipManager.Instance.CreateTextCell(smallRef.Item2, SideToolTipManager.SideToolTipType.SKILL);
    }

    public void SetUpRefTextBasicItem((string, string) _title, (string, string) _synergy, (string, string) _description, (string, string) _small)
    {
        if (ClassicTooltips.Enabled) { SetUpClassicRefText(_title, _synergy, _description, _small); return; }
        textAllowsShift = true;
        titleRef = _title; synergyRef = _synergy; descriptionRef = _description; smallRef = _small;
        if (!SideToolTipManager.Instance.IsSynergyDisplaying()) SideToolTipManager.Instance.SynergyTooltipDisplay(false);
        SideToolTipManager.Instance.CreateItemSkillTooltip(titleRef.Item2, synergyRef.Item2, descriptionRef.Item2, smallRef.Item2);
    }

    public void SetUpHeroText((string, string) _title, (string, string) _synergy, (string, string) _description, (string, string) _small)
    {
        if (ClassicTooltips.Enabled) { SetUpClassicRefText(_title, _synergy, _description, _small); return; }
        textAllowsShift = true;
        titleRef = _title; synergyRef = _synergy; descriptionRef = _description; smallRef = _small;
        // Only description and small reach the side panel, as a text cell and as flavor text.
        if (!SideToolTipManager.Instance.IsSynergyDisplaying()) SideToolTipManager.Instance.SynergyTooltipDisplay(false);
        SideToolTipManager.Instance.CreateTextCell(descriptionRef.Item2, SideToolTipManager.SideToolTipType.DEFAULTTYPE);
        SideToolTipManager.Instance.UpdateFlavorText(smallRef.Item2);
    }

    public void ChangeVisualText(string _title, string _synergy, string _description, string _small, bool SideToolTip = true)
    {
        CleanUpFields();
        // Mathf.Lerp clamps the slider value to 0..1; at 0.5 the description grows by 1.25, so a
        // base size of 20 becomes 25, while title and small reach at most 1.15 times their base.
        float titleIncrease = Mathf.Lerp(1.0f, 1.15f, SliderFontSize.currentValue);
        float synergyIncrease = Mathf.Lerp(1.0f, 1.3f, SliderFontSize.currentValue);
        float descriptionIncrease = Mathf.Lerp(1.0f, 1.5f, SliderFontSize.currentValue);
        float smallIncrease = Mathf.Lerp(1.0f, 1.15f, SliderFontSize.currentValue);

        if (title != null)
        {
            title.text = ColorManager.Instance.ReplaceColorTags(_title);
            title.fontSize = titleSize * titleIncrease;
            title.ForceMeshUpdate();
        }
        if (synergy != null)
        {
            synergy.text = ColorManager.Instance.ReplaceColorTags(_synergy);
            synergy.fontSize = synergySize * synergyIncrease;
        }
        if (description != null)
        {
            description.text = ColorManager.Instance.ReplaceColorTags(_description);
            description.fontSize = descriptionSize * descriptionIncrease;
            description.ForceMeshUpdate();
        }
        if (small != null)
        {
            small.text = ColorManager.Instance.ReplaceColorTags(_small);
            small.fontSize = smallSize * smallIncrease;
        }

        if (ClassicTooltips.Enabled)
        {
            // A part that is empty in both ref texts loses its whole object; once it is destroyed,
            // the null checks above skip it.
            if (string.IsNullOrEmpty(titleRef.Item1) && string.IsNullOrEmpty(titleRef.Item2) && title) Destroy(title.gameObject);
            if (string.IsNullOrEmpty(synergyRef.Item1) && string.IsNullOrEmpty(synergyRef.Item2) && synergy) Destroy(synergy.gameObject);
            if (string.IsNullOrEmpty(descriptionRef.Item1) && string.IsNullOrEmpty(descriptionRef.Item2) && description) Destroy(description.gameObject);
            if (string.IsNullOrEmpty(smallRef.Item1) && string.IsNullOrEmpty(smallRef.Item2) && small) Destroy(small.gameObject);
        }
    }
}
