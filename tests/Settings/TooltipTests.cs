/*
 * Tests two tooltip paths and the text formatting behind them. With the classic preference on,
 * hovering a translated tooltip fills a tooltip cell, and holding shift swaps in the advanced
 * keys. With the preference off, hovering shows nothing and a pointer-down fills the shop side
 * panel with the advanced text instead. SidePanel builds that panel by hand, and Unit provides the
 * stats and colours that TooltipTextFormatting reads when it scales and colours templates.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    public class TooltipTests : SettingsTest
    {
        /// <summary>
        /// Key and text pairs for the reroll button. The two empty texts check that a field with
        /// nothing to show is dropped: the classic cell loses its small field, and the side panel
        /// lists only three lines.
        /// </summary>
        private static readonly (string, string)[] RerollPhrases =
        {
            ("reroll", "Reroll"), ("reroll1", "New offers"), ("reroll2", "Costs gold"), ("rerollAdv", "Reroll (advanced)"),
            ("rerollAdv1", "New offers for 1 gold"), ("rerollAdv2", "Free on the first turn"), ("reroll3", ""), ("rerollAdv3", "")
        };

        /// <summary>
        /// The shop scene's side panel, with what a described shop element fills in.
        /// </summary>
        private static SideToolTipManager SidePanel()
        {
            // The object stays inactive while the references are set, so Unity delays Awake and
            // OnEnable until everything the manager reads is in place.
            var go = new GameObject("Side Tooltip");
            go.SetActive(false);
            var side = Inspector.Deserialize(go.AddComponent<SideToolTipManager>());
            // The item bag needs its cell and miniature parents as canvas groups. The bag's own
            // CanvasGroup is added on the next line.
            var bag = Ui<ShopHeroItems>(go, "Items").Set("cellsParent", Ui<CanvasGroup>(go, "Cells")).Set("miniatureParent", Ui<CanvasGroup>(go, "Minis"));
            bag.gameObject.AddComponent<CanvasGroup>();
            // Each private field is set through Set by its serialized name, so these strings must
            // match the manager's field names exactly.
            side.Set("heroItemBag", bag).Set("Panel", Boot.Child(go, "Panel", false)).Set("CloseButton", Ui<Button>(go, "Close"))
                .Set("Bag", Boot.Child(go, "Bag")).Set("hotkeyIndicator", Boot.Child(go, "Hotkey"))
                .Set("TabButtons", Enumerable.Range(0, 4).Select(i => Ui<Button>(go, "Tab " + i)).ToList());
            side.Tabs = Enumerable.Range(0, 4).Select(i => Ui<SideToolTipScrollView>(go, "View " + i)).ToList();
            side.MainProfile = Ui<RectTransform>(go, "Profile").gameObject.AddComponent<ScrollRect>();
            side.Skills = Ui<ScrollRect>(go, "Skills");
            side.Skills.content = Ui<RectTransform>(side.Skills.gameObject, "Content");
            side.levelBarDisplay = Ui<LevelBarUI>(go, "Level");
            side.levelBarDisplay.AutoLevel = Ui<Button>(go, "Auto Level");
            // These six text fields are also set by field name, including the spellings "sinergy"
            // and "smalText" as they stand.
            foreach (string text in new[] { "title", "sinergy", "description", "smalText", "HpText", "DefenseText" })
            {
                side.Set(text, Ui<TextMeshProUGUI>(go, text));
            }
            side.statusParent = Ui<RectTransform>(go, "Status");
            side.LockedToggle = Ui<Toggle>(go, "Locked");
            // The status prefab is the Text child of a boot asset, so each status line is
            // instantiated from a real prefab.
            side.statusPrefab = Ui<TextMeshProUGUI>(BootAssets.Prefab("Status Cell"), "Text").gameObject;
            // Activating the object runs the deferred Awake and OnEnable now that every reference
            // is set.
            go.SetActive(true);
            return side;
        }

        private static TranslatedTooltip RerollButton()
        {
            // Its keys match the first and fourth entries of RerollPhrases, so the advanced text
            // differs visibly from the plain one.
            var tooltip = Ui<TranslatedTooltip>(new GameObject("Shop Canvas"), "Reroll");
            tooltip.textKey = "reroll";
            tooltip.textAdvancedKey = "rerollAdv";
            return tooltip;
        }

        private static void LoadScene(string scene)
        {
            // SceneManager.LoadScene only completes on the next frame, so the engine steps once
            // before the scene basics are added to the new scene.
            SceneManager.LoadScene(scene);
            Engine.Step();
            SceneBasics();
        }

        [Fact]
        public void AClassicTooltipShowsOnHoverWithItsAdvancedTextOnShiftAndTheSidePanelShowsTheAdvancedText()
        {
            Phrases("EN", RerollPhrases);
            Start();
            // The preference is read when the shop scene loads, so it is set before LoadScene.
            ClassicTooltips.Preference = true;
            LoadScene(ClassicTooltips.ShopScene);
            TranslatedTooltip reroll = RerollButton();

            PointerEnter(reroll);
            Engine.Step();
            // The cell is created on the frame after the pointer enters, which is why the engine
            // steps first.
            TooltipCell cell = TooltipManager.Instance.listBase.GetComponentInChildren<TooltipCell>();
            var title = (TMP_Text)Inspector.Get(cell, "title");
            var synergy = (TMP_Text)Inspector.Get(cell, "synergy");
            Assert.True(TooltipManager.TooltipActive);
            Assert.Equal(("Reroll", "New offers"), (title.text, synergy.text));
            // In classic cells a field without text is removed.
            Assert.False((TMP_Text)Inspector.Get(cell, "small"));
            // The same title and synergy objects are read again, so shift rewrites the open cell
            // rather than opening a new one.
            Keys.shiftKey.Press();
            Engine.Step();
            Assert.Equal(("Reroll (advanced)", "New offers for 1 gold"), (title.text, synergy.text));
            Keys.shiftKey.Release();
            Engine.Step();
            Assert.Equal("Reroll", title.text);
            // Pointer exit must both hide the tooltip and destroy its cell.
            ExecuteEvents.Execute(reroll.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            Engine.Step();
            Assert.False(TooltipManager.TooltipActive);
            Assert.Null(TooltipManager.Instance.listBase.GetComponentInChildren<TooltipCell>());

            // The preference switches off before the rework shop loads, so that scene takes the
            // side panel path.
            ClassicTooltips.Preference = false;
            LoadScene("Shop Rework");
            SideToolTipManager side = SidePanel();
            reroll = RerollButton();
            PointerEnter(reroll);
            // In this mode hovering opens no classic tooltip.
            Assert.False(TooltipManager.TooltipActive);
            ExecuteEvents.Execute(reroll.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Engine.Step();
            Assert.True(side.Panel.activeSelf);
            Assert.Equal("Reroll (advanced)", side.title.text);
            // The skills list holds the advanced title, then rerollAdv1 and rerollAdv2, while the
            // empty rerollAdv3 adds no fourth text.
            Assert.Equal(new[] { "Reroll (advanced)", "New offers for 1 gold", "Free on the first turn" },
                side.Skills.content.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            AssertRanClean();
        }
    
        private const string Faded = "7B7A78", Ad = "FF8000", Heal = "00FF00", Haste = "0000FF";

        /// <summary>
        /// Wraps text in a TextMeshPro colour tag, which is the form the formatter's output takes.
        /// </summary>
        private static string C(string color, string text) => $"<color=#{color}>{text}</color>";

        /// <summary>
        /// A unit at its second level with 10 strength, +50% healing and +60% haste, and the colours of those stats.
        /// </summary>
        private static AttributeController Unit()
        {
            // The formatter takes stat colours from this dictionary. Ad and Heal above are these
            // Color32 values written in hex.
            new GameObject("Colors").AddComponent<ColorManager>().Set("colorDict", new Dictionary<string, Color>
            {
                ["ad"] = new Color32(255, 128, 0, 255), ["heal"] = new Color32(0, 255, 0, 255), ["cdr"] = new Color32(0, 0, 255, 255)
            });
            var unit = new GameObject("Unit").AddComponent<AttributeController>();
            // Per the summary, SetLevel(1) is the unit's second level, so the middle of three
            // per-level values is the lit one.
            unit.SetLevel(1);
            // AttributeValue's first argument is the flat part and its second is the percent part.
            // The first template traces as 10/20/30 plus 10 ad, giving 20/30/40 with 30 lit.
            unit.AddAttributeValue("ad", new AttributeValue(10f, 0f));
            unit.AddAttributeValue("heal", new AttributeValue(0f, 50f));
            unit.AddAttributeValue("cdr", new AttributeValue(0f, 60f));
            return unit;
        }

        /// <summary>
        /// Traced: for heal, 2/3 plus the 50 percent part gives 52/53, with 53 lit at the second
        /// level. For the shares 50/75/100, 75 is lit.
        /// </summary>
        public static readonly TheoryData<string, string> Templates = new TheoryData<string, string>
        {
            // Each level's value plus the stat, the unit's level lit and the stat's icon after.
            { "Deals (10/20/30){ad} damage", $"Deals ({C(Faded, "20")}/{C(Ad, "30")}/{C(Faded, "40")})<sprite=0> damage" },
            // A percentage takes the stat's multiplier, not its flat part; a stat without icon leaves a space.
            { "Heals (2/3%){heal}", $"Heals ({C(Faded, "52")}/{C(Heal, "53")}){C(Heal, "%")} " },
            // A stat with a share per level shows the shares, the level's one lit.
            { "Bonus {ad-50/75/100}", $"Bonus  {C(Ad, "(+")}{C(Faded, "50")}{C(Ad, "/")}{C(Ad, "75")}{C(Ad, "/")}{C(Faded, "100")}{C(Ad, "%")}<sprite=0>{C(Ad, ")")}" },
            // Haste first makes the value a cooldown: 8 s at +60% haste is 5 s.
            { "Every (8){cdr}s", $"Every {C(Haste, "5")}<sprite=1>s" }
        };

        [Theory]
        [MemberData(nameof(Templates))]
        public void ATemplatesValuesAreScaledByTheNamedStatsWithTheUnitsLevelLit(string template, string shown)
        {
            // Each case builds a fresh unit and colour manager.
            Assert.Equal(shown, TooltipTextFormatting.ParseAttributeValue(template, Unit()));
        }

        [Fact]
        public void ColouringByTierLightsTheTiersEntryAndColoursLabelsAndNumbers()
        {
            // Only the colour setup matters here, so the returned unit is discarded.
            Unit();
            // Tier 2 lights the second entry, the 2. The standalone "5s" takes the passed colour
            // (white), and the label ending in a colon gets a fixed label colour.
            string text = TooltipTextFormatting.ColorizeByTier("Damage: (1/2/3) for 5s", 2, Color.white);
            Assert.Equal($"{C("E6EA82", "Damage:")} ({C(Faded, "1")}/{C("FFFFFF", "2")}/{C(Faded, "3")}) for {C("FFFFFF", "5s")}", text);
        }
    }
}
