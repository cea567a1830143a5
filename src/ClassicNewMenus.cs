/*
 * Four UI components for a set of classic-styled menus. Two are UI Toolkit modal panels built on
 * ClassicModalPanel: one lists every challenge with its progress and slides overlong descriptions
 * sideways, and the other toggles difficulty modifiers and shows the focused modifier's
 * description. In both panels, Setup looks up or builds the elements, and OnOpen fills them and
 * registers each focusable item through AddItem, so OnOpen depends on fields that Setup has set.
 * The other two are uGUI behaviours. One is a duel-rank display that polls DuelRankManager and
 * redraws when a hash of its state changes; the other is a hotkey label that swaps its text for a
 * gamepad sprite.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using Lean.Localization;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

/// <summary>
/// A modal list of all challenges; its rows are pooled across openings and rebound each time it
/// opens.
/// </summary>
public class ClassicChallengesPanel : ClassicModalPanel {
  /// Tags that order the challenge list, applied in turn after completion.
  private static readonly string[] OrderTags = {
    "start", "upgrade", "elite", "combat", "tutorial", "challenge", "level",
    "lore", "equip", "captainlore1", "captainlore2", "shop", "boss1", "boss2",
    "boss3", "boss4", "boss5", "synergy", "hero", "thebard", "pickpocket",
    "ipdrasil", "wagon", "parade", "robbery", "sculpturefestival",
    "fishingepisode", "ropebridge", "riskescort", "cursedportal", "academy",
    "pet", "king", "maw"
  };

  protected override int PageSize => 7;

  private const float SlideDelay = 1f;             // pause before the slide and after it
  /// <summary>
  /// Every overflowing description crosses in this same time, so a longer overflow moves faster;
  /// one full cycle is 1 + 5 + 1 = 7 seconds with these constants.
  /// </summary>
  private const float SlideDuration = 5f;          // seconds to cross the longest overflow
  /// <summary>
  /// Base font sizes for a row's three labels, multiplied by the font-size scale in Bind.
  /// </summary>
  private const float NameSize = 10f;
  private const float DescriptionSize = 9f;
  private const float ProgressSize = 8f;

  private Label title;
  private VisualElement continueButton;

  /// <summary>
  /// Handles to one pooled row's elements, kept so Bind and SlideDescriptions can reach them
  /// without queries.
  /// </summary>
  private class Row {
    public VisualElement Root, Icon, HandAnchor;
    public Label Name, Description, Progress;
    public VisualElement View;     // clips the description's moving window
    /// Last applied x, so the description only restyles when it must (NaN means
    /// the next pass always restyles — after a bind rebuilds the content).
    public float SlideX;
  }
  private readonly List<Row> rows = new List<Row>();
  /// <summary>
  /// The challenges bound on this opening, in display order; shown[i] is drawn by rows[i], and rows
  /// beyond shown.Count are hidden.
  /// </summary>
  private readonly List<AchievementData> shown = new List<AchievementData>();
  /// <summary>
  /// Start of the slide clock: every row's slide is timed from this, so all descriptions move in
  /// step and restart when the panel reopens.
  /// </summary>
  private float openTime;

  /// <summary>
  /// Leaves the list empty; rows are created on demand by CreateRow when OnOpen finds too few.
  /// </summary>
  protected override void Setup(VisualElement documentRoot) {
    title = documentRoot.Q<Label>("title");
    scroll = documentRoot.Q<ScrollView>("list");
    scroll.verticalScrollerVisibility = ScrollerVisibility.Hidden;
    scroll.horizontalScrollerVisibility = ScrollerVisibility.Hidden;
    // Touch needs the drag, not just the wheel.
    scroll.touchScrollBehavior = ScrollView.TouchScrollBehavior.Clamped;
    scroll.mouseWheelScrollSize = 35;
    // Rows are built on open, as many as there are challenges.
    scroll.Clear();
    // Cleared together with the scroll view so the pool never holds rows whose elements are no
    // longer in the list.
    rows.Clear();

    continueButton = documentRoot.Q<VisualElement>("continue");
    documentRoot.Q<Label>("continue-text").text =
        Lean.Localization.LeanLocalization.GetTranslationText(
            "Continue", "", null, true).ToUpperInvariant();
    RegisterPointer(continueButton);
  }

  /// <summary>
  /// Builds one row's element tree and appends it to the scroll view; only the root takes pointer
  /// input, since every child is created with picking ignored.
  /// </summary>
  private Row CreateRow() {
    var row = new Row {
        Root = new VisualElement()
    };
    row.Root.AddToClassList("jk-ach");

    var container = Add(row.Root, "jk-ach__container");
    Add(container, "jk-ach__bg");
    Add(container, "jk-ach__crown");
    // Anchors the pointing hand on the icon.
    row.HandAnchor = Add(container, "jk-ach__hand-anchor");
    row.Icon = Add(container, "jk-ach__icon");
    row.Name = AddLabel(container, "jk-ach__name");

    // The sliding description window.
    row.View = Add(container, "jk-ach__view");
    // The description sits inside the view, so the view's width bounds what is visible while the
    // description's translate moves the text.
    row.Description = AddLabel(row.View, "jk-ach__description");
    row.Progress = AddLabel(container, "jk-ach__progress");

    scroll.Add(row.Root);
    RegisterPointer(row.Root);
    return row;
  }

  /// <summary>
  /// Creates a child that ignores picking, so clicks and hovers fall through to the registered row
  /// root.
  /// </summary>
  private static VisualElement Add(VisualElement parent, string className) {
    var element = new VisualElement { pickingMode = PickingMode.Ignore };
    element.AddToClassList(className);
    parent.Add(element);
    return element;
  }

  /// <summary>
  /// Same as Add but for text, applying the shared small-text classes before the specific one.
  /// </summary>
  private static Label AddLabel(VisualElement parent, string className) {
    var label = new Label { pickingMode = PickingMode.Ignore };
    label.AddToClassList("jk-text");
    label.AddToClassList("jk-text--small");
    label.AddToClassList(className);
    parent.Add(label);
    return label;
  }

  protected override void OnOpen() {
    // Resets the slide clock so every description starts from its pause on each opening. The
    // header is formatted and then uppercased as a whole, e.g. CHALLENGES [12/40] when 12 of 40
    // are complete.
    openTime = Time.unscaledTime;
    // The header word carries the counts.
    title.text = string.Format("{0} [{1}/{2}]", LeanLocalization.GetTranslationText(
        "Challenges", "", null, true),
        AchievementManager.GetCompleteCount(),
        AchievementManager.GetAchievementCount()).ToUpperInvariant();

    shown.Clear();
    shown.AddRange(Ordered());
    // The pool only grows: rows made for a longer list stay and are hidden when a later list is
    // shorter.
    while (rows.Count < shown.Count) {
      rows.Add(CreateRow());
    }

    // A font-size setting above normal grows the text to fill out the row.
    float fontScale = Mathf.Lerp(1f, 1.5f, SliderFontSize.currentValue);
    // Lerp clamps the slider value to 0..1, so the scale runs from 1 to 1.5; at 0.5 it is 1.25 and
    // names become 12.5.
    for (int i = 0; i < rows.Count; i++) {
      bool shows = i < shown.Count;
      rows[i].Root.style.display =
        shows ? DisplayStyle.Flex : DisplayStyle.None;
      if (!shows) {
        continue;
      }
      Bind(rows[i], shown[i], fontScale);
      // Rows register with no action, so selecting one does nothing; its hand anchor is handed to
      // the registered item.
      AddItem(rows[i].Root, null).HandAnchor = rows[i].HandAnchor;
    }

    AddItem(continueButton,
        () => {
          AudioMenuOpener.Play(SoundType.UiConfirm);
          Close();
        });
  }

  /// Completed challenges sort first, then by each OrderTags entry in turn;
  /// the list is reversed at the end, so incomplete challenges lead.
  private static List<AchievementData> Ordered() {
    // OrderBy on !Completed puts completed entries first, since false sorts before true; each
    // ThenBy likewise puts entries lacking the tag before those carrying it, with earlier tags
    // taking precedence. After Reverse, among incomplete challenges one tagged "start" precedes an
    // untagged one. Each lambda keeps its own tag because a foreach variable is fresh per
    // iteration, which matters since the query runs only at ToList.
    var order = AchievementManager.GetAllAchievements().OrderBy(a => !a.Completed);
    foreach (string tag in OrderTags) {
      order = order.ThenBy(a => a.Tags != null && a.Tags.Contains(tag));
    }
    var list = order.ToList();
    list.Reverse();
    return list;
  }

  /// <summary>
  /// Rewrites every visible part of a pooled row, since the row may have shown another challenge on
  /// an earlier opening.
  /// </summary>
  private void Bind(Row row, AchievementData achievement, float fontScale) {
    string name = achievement.Name;
    // Sets the done class on or off explicitly, so a reused row loses it when the new challenge is
    // incomplete.
    row.Root.EnableInClassList("jk-ach--done", achievement.Completed);
    row.Icon.style.backgroundImage =
        new StyleBackground(achievement.Icon);
    row.Name.text = LeanLocalization.GetTranslationText("achTitle_" + name, "", null, true);
    // Description text is the localized entry followed by any extra tooltip the achievement
    // supplies.
    string description = LeanLocalization.GetTranslationText(
        "achDesc_" + name, "", null, true) + achievement.GetExtraTooltip();
    // The unlock sentence, in gold, appended when there is one.
    string unlock = LeanLocalization.GetTranslationText(
        "achUnlock_" + name, "", null, true);
    // Only a non-empty translation adds the unlock sentence, joined with a single space.
    if (unlock != "") {
      description += string.Format(" {0}",
          new ColoredText(unlock, ColorManager.Instance.GetKeyColor("gold")));
    }
    // Colour tags are replaced first, and SmallCaps is applied to the result.
    row.Description.text = SmallCaps(ColorManager.Instance.ReplaceColorTags(description));
    // Progress reads as Progress/ProgressTotal, e.g. 3/5, green once completed and white
    // otherwise.
    row.Progress.text = (string)new ColoredText(
        string.Format("{0}/{1}", achievement.Progress, achievement.ProgressTotal),
        achievement.Completed ? Color.green : Color.white);

    row.Name.style.fontSize = NameSize * fontScale;
    row.Description.style.fontSize = DescriptionSize * fontScale;
    row.Progress.style.fontSize = ProgressSize * fontScale;
    // NaN forces the next SlideDescriptions pass to write a translate, because x != NaN is true
    // for every x, so new text never keeps the previous challenge's offset.
    row.SlideX = float.NaN;
  }

  /// <summary>
  /// Slides run only while the panel is open and use unscaled time, so they keep moving when the
  /// time scale is zero.
  /// </summary>
  protected override void Update() {
    base.Update();
    if (IsOpen) {
      SlideDescriptions();
    }
  }

  /// Long descriptions slide left across their window after a pause, hold at
  /// the end for another pause, then start over. A description that fits
  /// stays put.
  private void SlideDescriptions() {
    // phase loops over SlideDelay + SlideDuration + SlideDelay, 7 s with the constants shown.
    float phase = Mathf.Repeat(Time.unscaledTime - openTime,
        SlideDelay + SlideDuration + SlideDelay);
    // t is 0 for the first second, reaches 1 at 6 s and holds there until the cycle restarts; at
    // phase 3.5, t = 0.5.
    float t = Mathf.Clamp01((phase - SlideDelay) / SlideDuration);
    // Bounded by both lists so hidden pooled rows are never moved.
    for (int i = 0; i < shown.Count && i < rows.Count; i++) {
      var row = rows[i];
      // Before layout the widths are NaN, so overflow is NaN; the check below then skips the row
      // until layout has run.
      float overflow = row.Description.layout.width - row.View.layout.width;
      // Floored so the text lands on whole pixels.
      float x = overflow > 0 ? -Mathf.Floor(t * overflow) : 0f;
      // Writing only when x changes avoids restyling every frame during the pauses; with an
      // overflow of 40 and t = 0.5, x is -20.
      if (!float.IsNaN(overflow) && x != row.SlideX) {
        row.SlideX = x;
        row.Description.style.translate = new Translate(x, 0);
      }
    }
  }
}

/// <summary>
/// A modal list of difficulty modifiers; each row flips one DifficultyManager modifier, and the
/// description column tracks focus.
/// </summary>
public class ClassicDifficultyPanel : ClassicModalPanel {
  /// Modifier buttons in order: event toggles, rule changes, the harsh
  /// modifiers and the deity altar. Label keys are the "buttonToggleTitle_"
  /// entries; the described entries add text in the description column.
  private static readonly (DifficultyModifierOptions modifier, string labelKey,
      string descriptionKey, Frame frame)[] Rows = {
    (DifficultyModifierOptions.HalloweenEvent, "buttonToggleTitle_Halloween Event", "", Frame.Gray),
    (DifficultyModifierOptions.XmasEvent, "buttonToggleTitle_Xmas Event", "", Frame.Gray),
    (DifficultyModifierOptions.RollAlwaysCosts1, "buttonToggleTitle_RollAlwaysCosts1", "", Frame.Gray),
    (DifficultyModifierOptions.CreativeMode, "buttonToggleTitle_CreativeMode", "creativemode", Frame.Gray),
    (DifficultyModifierOptions.DisableSuddenDeath, "buttonToggleTitle_DisableSuddenDeath", "suddendeath", Frame.Gray),
    (DifficultyModifierOptions.RemoveRollButton, "buttonToggleTitle_RemoveRoll", "", Frame.Red),
    (DifficultyModifierOptions.Merciless, "buttonToggleTitle_Merciless", "merciless", Frame.Red),
    (DifficultyModifierOptions.PermaDeath, "buttonToggleTitle_PermaDeath", "", Frame.Red),
    (DifficultyModifierOptions.DeityAltar, "buttonToggleTitle_DeityAltar", "", Frame.Gold),
  };

  protected override int PageSize => 6;

  /// <summary>
  /// Indexed by PickForeground as zone * 2 for the normal sprite and zone * 2 + 1 for the
  /// last-layer one.
  /// </summary>
  [Tooltip("SetForegroundZone's list from the old overlay: two per zone (normal, last layer)")]
  [SerializeField]
  private List<Sprite> foregrounds = new List<Sprite>();

  private Label title;
  private Label description;
  private VisualElement foreground;
  private VisualElement continueButton;
  /// <summary>
  /// Built in Setup in the order of Rows, so rows[i] belongs to Rows[i]; Toggle, UpdateCheck and
  /// OnFocusChanged rely on this.
  /// </summary>
  private readonly List<Row> rows = new List<Row>();

  private class Row {
    public VisualElement Root, Check;
    public Label Name;
  }

  /// <summary>
  /// Lowercased into a box modifier class, e.g. Red gives jk-dmod__box--red.
  /// </summary>
  private enum Frame {
    Gray,
    Red,
    Gold,
  }

  /// <summary>
  /// Unlike the challenges panel, every row is built here; OnOpen only hides, labels and registers
  /// the rows.
  /// </summary>
  protected override void Setup(VisualElement documentRoot) {
    title = documentRoot.Q<Label>("title");
    description = documentRoot.Q<Label>("description");
    foreground = documentRoot.Q<VisualElement>("foreground");
    scroll = documentRoot.Q<ScrollView>("list");
    scroll.verticalScrollerVisibility = ScrollerVisibility.Hidden;
    scroll.horizontalScrollerVisibility = ScrollerVisibility.Hidden;
    scroll.touchScrollBehavior = ScrollView.TouchScrollBehavior.Clamped;

    rows.Clear();
    scroll.Clear();
    foreach (var modifier in Rows) {
      var row = new Row { Root = new VisualElement() };
      row.Root.AddToClassList("jk-dmod");
      Add(row.Root, "jk-dmod__frame");
      // The square holds the check mark that UpdateCheck shows or hides.
      var square = Add(row.Root, "jk-dmod__box", "jk-dmod__box--" + modifier.frame.ToString().ToLowerInvariant());
      row.Check = Add(square, "jk-dmod__check");
      row.Name = new Label { pickingMode = PickingMode.Ignore };
      row.Name.AddToClassList("jk-text");
      row.Name.AddToClassList("jk-dmod__name");
      row.Root.Add(row.Name);

      scroll.Add(row.Root);
      RegisterPointer(row.Root);
      rows.Add(row);
    }

    continueButton = documentRoot.Q<VisualElement>("continue");
    documentRoot.Q<Label>("continue-text").text =
        LeanLocalization.GetTranslationText("Continue", "", null, true).ToUpperInvariant();
    RegisterPointer(continueButton);
  }

  /// <summary>
  /// Like the challenges panel's helper, but accepts any number of classes.
  /// </summary>
  private static VisualElement Add(VisualElement parent, params string[] classes) {
    var element = new VisualElement { pickingMode = PickingMode.Ignore };
    foreach (string className in classes) {
      element.AddToClassList(className);
    }
    parent.Add(element);
    return element;
  }

  protected override void OnOpen() {
    UpdateTitle();
    Sprite image = PickForeground();
    // A missing sprite leaves whatever background the element already had.
    if (image) {
      foreground.style.backgroundImage = new StyleBackground(image);
    }

    // Row text is looked up on every opening, so a language change between openings is picked up.
    for (int i = 0; i < Rows.Length; i++) {
      var row = rows[i];
      bool shows = IsShown(Rows[i].modifier);
      row.Root.style.display = shows ? DisplayStyle.Flex : DisplayStyle.None;
      if (!shows) {
        continue;
      }
      row.Name.text = SmallCaps(
          LeanLocalization.GetTranslationText(Rows[i].labelKey, "", null, true));
      UpdateCheck(i);
      // The for variable is one variable across the loop, so without this copy each lambda would
      // see Rows.Length.
      int index = i; // captured per row
      AddItem(row.Root, () => Toggle(index));
    }

    AddItem(continueButton,
        () => {
          AudioMenuOpener.Play(SoundType.UiConfirm);
          Close();
        });
  }

  /// <summary>
  /// Every modifier except the deity altar is listed; the altar appears only once the
  /// ForgottenPrayers achievement is completed.
  /// </summary>
  private bool IsShown(DifficultyModifierOptions modifier) =>
      modifier != DifficultyModifierOptions.DeityAltar
      || AchievementManager.GetAchievement(AchievementCodes.ForgottenPrayers).Completed;

  /// <summary>
  /// Flips the stored status, then redraws only this row's check, reading the status back from the
  /// manager.
  /// </summary>
  private void Toggle(int index) {
    var modifier = Rows[index].modifier;
    DifficultyManager.SetModifierStatus(modifier, !DifficultyManager.GetModifierStatus(modifier));
    UpdateCheck(index);
    AudioMenuOpener.Play(SoundType.UiConfirm);
  }

  private void UpdateCheck(int index) {
    rows[index].Check.style.visibility = DifficultyManager.GetModifierStatus(Rows[index].modifier)
        ? Visibility.Visible
        : Visibility.Hidden;
  }

  private void UpdateTitle() {
    title.text = SmallCaps(
        LeanLocalization.GetTranslationText("opt_Modifiers", "", "Modifiers", true));
  }

  /// <summary>
  /// Maps the current zone to a pair of sprites; an unmapped zone gives null.
  /// </summary>
  private Sprite PickForeground() {
    int zone;
    switch (MapGlobalInfo.zone) {
      case ZoneId.Noone: zone = 0; break;
      case ZoneId.Forest: zone = 1; break;
      case ZoneId.Frost: zone = 2; break;
      case ZoneId.Deep: zone = 3; break;
      case ZoneId.Koiland: zone = 4; break;
      case ZoneId.Dreek: zone = 5; break;
      default: zone = -1; break;
    }
    // Frost is zone 2, so it uses index 4, or 5 on the last layer; with only five sprites it falls
    // back to 4, and with four or fewer it returns null.
    if (zone < 0 || foregrounds.Count <= zone * 2) {
      return null;
    }
    // Last layer of the last floor, when there are both kinds.
    return MapGlobalInfo.IsLayerLast(1) && foregrounds.Count > zone * 2 + 1
        ? foregrounds[zone * 2 + 1] : foregrounds[zone * 2];
  }

  /// The description column follows the focused button: the description key
  /// and its "2" and "3" continuations, one line each. Left empty for a
  /// button without a description.
  protected override void OnFocusChanged() {
    // Stays empty when the continue button has focus or the focus is out of range.
    string key = "";
    for (int i = 0; i < Rows.Length; i++) {
      // The focus index counts registered items, not Rows entries, because hidden rows are skipped
      // in OnOpen; hence the match is on elements rather than on i.
      if (focus >= 0 && focus < items.Count && items[focus].Element == rows[i].Root) {
        key = Rows[i].descriptionKey;
      }
    }
    var lines = new List<string>();
    if (key != "") {
      // Looks up key, key2 and key3, e.g. merciless, merciless2 and merciless3, dropping empty
      // ones.
      foreach (string tag in new[] { "", "2", "3" }) {
        // Literal backslash-n sequences in the translation become real line breaks.
        string line = LeanLocalization.GetTranslationText(key + tag, "", "", true)
            .Replace("\\n", "\n");
        if (line != "") {
          lines.Add(line);
        }
      }
    }
    // An empty result clears text left by the previously focused row.
    description.text = lines.Count > 0
        ? SmallCaps(ColorManager.Instance.ReplaceColorTags(string.Join("\n", lines)))
        : "";
  }
}

/// <summary>
/// Shows the player's duel rank: a banner, trophy counts and, for any rank other than Ranked, a
/// rank line with promotion progress that takes the leaderboard title's place.
/// </summary>
public class ClassicDuelRank : MonoBehaviour {
  /// One banner per bracket, Bronze V first and Ranked last, indexed by
  /// DuelRankManager.GetRankBracketNumber.
  [Tooltip("One banner per bracket, Bronze V first, Ranked last (the standard RANK tab's rankBannersRef)")]
  [SerializeField]
  private List<Sprite> banners = new List<Sprite>();

  [Tooltip("The banner standing on the crown")]
  [SerializeField]
  private UnityEngine.UI.Image flag;

  [Header("Rank line (in the title's place)")]
  [SerializeField]
  private RectTransform rankLine;

  [SerializeField]
  private TMP_Text rankName;

  [Tooltip("Green fill inside the bar; its right anchor is the points fraction")]
  [SerializeField]
  private RectTransform barFill;

  [SerializeField]
  private TMP_Text points;

  [Header("Leaderboard title")]
  [SerializeField]
  private TMP_Text title;

  [Tooltip("Where the title goes while the rank line takes its place, relative to its own spot")]
  [SerializeField]
  private Vector2 smallTitleOffset = new Vector2(0f, -9f);

  [Tooltip("Title font size while the rank line takes its place")]
  [SerializeField]
  private float smallTitleSize = 6f;

  [Header("Trophies")]
  [SerializeField]
  private TMP_Text bronzeTrophy;

  [SerializeField]
  private TMP_Text silverTrophy;

  [SerializeField]
  private TMP_Text goldTrophy;

  private const float RefreshInterval = 1f;
  private const float MinFontScale = 0.6f;

  // Where the title sits when the rank line isn't replacing it.
  private Vector2 bigTitlePosition;
  /// <summary>
  /// Title size captured before any change and restored while ranked; for autosized text this is
  /// the maximum size.
  /// </summary>
  private float bigTitleSize;
  /// <summary>
  /// Lower autosize bound, kept so the small title never gets a minimum above its maximum.
  /// </summary>
  private float bigTitleMinSize;
  private float rankNameSize;
  /// <summary>
  /// Guards Capture so the title's original values are recorded once, before Refresh starts moving
  /// and resizing it.
  /// </summary>
  private bool captured;
  /// <summary>
  /// Hash of the state last drawn, which Update compares against to decide whether to redraw.
  /// </summary>
  private int shownSignature;
  private float nextRefresh;

  private void Awake() {
    Capture();
  }

  /// <summary>
  /// Awake and OnEnable both call this; after the first call it returns at once, so a later call
  /// cannot record the shrunken title as its big state.
  /// </summary>
  private void Capture() {
    if (captured) {
      return;
    }
    captured = true;
    if (title) {
      bigTitlePosition = title.rectTransform.anchoredPosition;
      bigTitleSize = title.enableAutoSizing ? title.fontSizeMax : title.fontSize;
      bigTitleMinSize = title.fontSizeMin;
    }
    if (rankName) {
      rankNameSize = rankName.fontSize;
    }
  }

  private void OnEnable() {
    Capture();
    // Zeroing both makes Update check on its next frame.
    shownSignature = 0;
    nextRefresh = 0;
    // Refresh runs again on a language change so the rank name follows the new language.
    LeanLocalization.OnLocalizationChanged += Refresh;
    Refresh();
  }

  private void OnDisable() {
    LeanLocalization.OnLocalizationChanged -= Refresh;
  }

  // Rank changes can land while the panel is open: check once per interval
  // and refresh when anything shown has changed.
  private void Update() {
    if (Time.unscaledTime < nextRefresh) {
      return;
    }
    // The interval is measured in unscaled time, so checks continue while the time scale is zero.
    nextRefresh = Time.unscaledTime + RefreshInterval;
    if (Signature() != shownSignature) {
      Refresh();
    }
  }

  /// <summary>
  /// Folds rank, bracket, points and each trophy entry into one int with the 17/31 scheme; only
  /// equality with shownSignature is used.
  /// </summary>
  private static int Signature() {
    int hash = 17;
    hash = hash * 31 + (int)DuelRankManager.CurrentRank;
    hash = hash * 31 + DuelRankManager.CurrentBracket;
    hash = hash * 31 + DuelRankManager.CurrentPoints;
    foreach (var entry in DuelRankManager.Trophies) {
      hash = hash * 31 + (int)entry.Key * 7 + entry.Value;
    }
    return hash;
  }

  /// <summary>
  /// Stores the signature first, so Update treats the current state as drawn and does not redraw it
  /// again.
  /// </summary>
  private void Refresh() {
    shownSignature = Signature();
    bool ranked = DuelRankManager.CurrentRank == DuelRanks.Ranked;

    // A bracket number past the end of the list shows the last banner, and a negative one shows
    // the first.
    if (flag && banners.Count > 0) {
      flag.sprite = banners[Mathf.Clamp(
          DuelRankManager.GetRankBracketNumber(), 0, banners.Count - 1)];
    }

    if (rankLine) {
      rankLine.gameObject.SetActive(!ranked);
    }
    // While ranked the title keeps its captured spot and size; any other rank moves it by
    // smallTitleOffset, (0, -9) by default, and shrinks it to smallTitleSize.
    if (title) {
      title.rectTransform.anchoredPosition =
          ranked ? bigTitlePosition : bigTitlePosition + smallTitleOffset;
      float size = ranked ? bigTitleSize : smallTitleSize;
      if (title.enableAutoSizing) {
        title.fontSizeMax = size;
        // Keeps the minimum no higher than the maximum: with a captured minimum of 8 and a size of
        // 6, both bounds become 6.
        title.fontSizeMin = Mathf.Min(bigTitleMinSize, size);
      } else {
        title.fontSize = size;
      }
    }
    // The rank line is hidden while ranked, so its contents are left unchanged.
    if (!ranked) {
      SetRankLine();
    }

    SetTrophy(bronzeTrophy, DuelRanks.Bronze);
    SetTrophy(silverTrophy, DuelRanks.Silver);
    SetTrophy(goldTrophy, DuelRanks.Gold);
  }

  private void SetRankLine() {
    DuelRanks current = DuelRankManager.CurrentRank;
    string name = LeanLocalization.GetTranslationText(
        string.Format("rankName_{0}", current), "", null, true);
    // Falls back to the enum name when the translation is empty.
    if (string.IsNullOrEmpty(name)) {
      name = current.ToString();
    }
    // The points toward promotion, shown as a fraction and as a green fill
    // across the bar.
    int promotion = Mathf.Max(1, DuelRankManager.PromotionPoints);
    // promotion is at least 1, so the fraction never divides by zero; 130 points against a
    // promotion of 100 shows 100/100 and a full bar.
    int gained = Mathf.Clamp(DuelRankManager.CurrentPoints, 0, promotion);
    if (barFill) {
      // Only the right anchor moves, so the fill's width follows the fraction of its parent.
      barFill.anchorMax = new Vector2(
          (float)gained / promotion, barFill.anchorMax.y);
    }
    if (points) {
      points.text = string.Format("{0}/{1}", gained, promotion);
    }
    if (!rankName) {
      return;
    }

    // ToRoman turns the bracket into a numeral; bracket 3 gives III after the name.
    rankName.text = name + " " + ToRoman(DuelRankManager.CurrentBracket);
    // Reset to the captured size before measuring, so a name shrunk on an earlier refresh can grow
    // back.
    rankName.fontSize = rankNameSize;

    // Shrink the name into the room the other labels leave: measure the
    // fixed part, give the name the rest.
    HorizontalLayoutGroup group;
    if (rankLine && rankLine.TryGetComponent(out group)) {
      // The fixed width starts with the gaps between children and the horizontal padding.
      float fixedWidth = group.spacing * (rankLine.childCount - 1)
          + group.padding.horizontal;
      foreach (RectTransform child in rankLine) {
        if (child != rankName.rectTransform) {
          // The points label is measured by its preferred width for the text just set, because the
          // layout has not yet been rebuilt for that text.
          fixedWidth += child == points?.rectTransform
              ? points.GetPreferredValues(points.text).x
              : child.rect.width;
        }
      }
      float room = rankLine.rect.width - fixedWidth;
      float wanted = rankName.GetPreferredValues(rankName.text).x;
      // With a base size of 10, room of 60 and a wanted width of 80, the size becomes floor(7.5) =
      // 7; with room of 20 it would be floor(2.5) = 2, raised to the minimum of 6 that
      // MinFontScale sets.
      if (wanted > room && room > 0) {
        rankName.fontSize =
            Mathf.Max(rankNameSize * MinFontScale,
                Mathf.Floor(rankNameSize * room / wanted));
      }
    }
    // Queues a layout pass for the new texts and sizes.
    LayoutRebuilder.MarkLayoutForRebuild(rankLine);
  }

  /// Always visible, showing "0" until a trophy of that tier is won.
  private static void SetTrophy(TMP_Text text, DuelRanks rank) {
    if (!text) {
      return;
    }
    // Activates the trophy's parent so every tier is displayed, even one never won.
    text.transform.parent.gameObject.SetActive(true);
    text.text = DuelRankManager.Trophies.TryGetValue(rank, out int count)
        ? count.ToString() : "0";
  }

  /// <summary>
  /// Brackets 2 to 5 map to their numerals; 1 and any other value give I.
  /// </summary>
  private static string ToRoman(int bracket) {
    switch (bracket) {
      case 2: return "II";
      case 3: return "III";
      case 4: return "IV";
      case 5: return "V";
      default: return "I";
    }
  }
}

/// Shows the gamepad's button sprite in place of a hotkey label's text while
/// a gamepad is the last device used.
[RequireComponent(typeof(TMP_Text))]
public class ClassicHotkeyLabel : MonoBehaviour {
  /// The hotkey whose pad sprite comes from InputManager.GetHotKeySprite.
  [SerializeField]
  private HotkeyType hotkeyType = HotkeyType.LeftConatianerQuickAction1;

  /// <summary>
  /// Read once in Awake, so changing it afterwards does not resize the pad sprite.
  /// </summary>
  [Tooltip("Size of the pad sprite; zero uses the label's own rect")]
  [SerializeField]
  private Vector2 size;

  private TMP_Text label;
  /// <summary>
  /// Created by Awake as a child of the label, centred on it.
  /// </summary>
  private UnityEngine.UI.Image padImage;

  /// <summary>
  /// The pad image starts inactive; Refresh, called from OnEnable, decides whether it shows.
  /// </summary>
  private void Awake() {
    label = GetComponent<TMP_Text>();
    RectTransform labelRect = (RectTransform)transform;
    var go = new GameObject("Pad Hotkey", typeof(RectTransform), typeof(UnityEngine.UI.Image));
    RectTransform rt = (RectTransform)go.transform;
    rt.SetParent(transform, false);
    rt.pivot = rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
    rt.anchoredPosition = Vector2.zero;
    // With a size of zero, it copies the label's rect size as it is at Awake.
    rt.sizeDelta = size == Vector2.zero ? labelRect.rect.size : size;
    padImage = go.GetComponent<UnityEngine.UI.Image>();
    padImage.preserveAspect = true;
    padImage.raycastTarget = false;
    go.SetActive(false);
  }

  private void OnEnable() {
    InputManager.OnDeviceChange += Refresh;
    Refresh(InputManager.LastDeviceUsed);
  }

  private void OnDisable() {
    InputManager.OnDeviceChange -= Refresh;
  }

  /// <summary>
  /// The device argument is ignored; the state is read from InputManager instead, and no sprite is
  /// used when InputManager.Instance is missing.
  /// </summary>
  private void Refresh(DeviceType _) {
    Sprite sprite = InputManager.IsLastDeviceGamepad && InputManager.Instance
        ? InputManager.GetHotKeySprite(hotkeyType) : null;
    padImage.sprite = sprite;
    // Only one of the two shows: the image when a sprite was found, the text otherwise.
    padImage.gameObject.SetActive(sprite);
    label.enabled = !sprite;
  }
}
