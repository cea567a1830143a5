/*
 * Tests the tutorial flow, the credits and the menu links. Picking the tutorial mode loads the
 * first shop scene, and a TutorialPoint there starts the first tutorial. Each screen click then
 * advances the overlay's balloon text while the overlay moves the highlighted object under itself.
 * Finishing a step returns the object to its parent, destroys the overlay and opens the next
 * step's overlay. The other tests check that a credit cell fills the credits screen and that link
 * buttons only log their URLs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    public class TutorialTests : SettingsTest
    {
        /// <summary>
        /// A full click: press, one step so the press registers, release, then a second so the
        /// overlay can finish animating before the next assertion.
        /// </summary>
        private static void ClickScreen()
        {
            Mouse.current.leftButton.Press();
            Engine.Step();
            Mouse.current.leftButton.Release();
            Engine.RunSeconds(1f);
        }

        [Fact]
        public void TheTutorialStartsAnEasyRunInTheFirstShopAndWalksThroughItsScriptedSteps()
        {
            Phrases("EN", ("Tutorial_FirstShop_1", "Welcome!"), ("Tutorial_FirstShop_2", "Your party"), ("Tutorial_FirstShop_3", "Heroes go here"),
                ("Tutorial_FirstShop_4", "Open the shop"));
            Start();
            // The tutorial's king prefab is the first hero asset, given the controller, attribute
            // and tooltip components the run expects on it.
            GameObject king = Scene.Assets.Heroes[0].gameObject;
            king.AddComponent<EntityController>();
            Inspector.Deserialize(king.AddComponent<AttributeController>());
            Inspector.Deserialize(king.AddComponent<TooltipAttributeOperator>());
            PartyData.Instance.Set("kingPrefab", Scene.Assets.Heroes[0]);
            var menu = new GameObject("Game Modes");
            // Mode selection writes to these five text and image fields, which are set by name as
            // the component's serialized fields.
            var modes = Build<ChangeGameMode>(menu, "Modes", ("ZoneUI", Ui<TextMeshProUGUI>(menu, "Zone")), ("CrownsUI", Ui<TextMeshProUGUI>(menu, "Crowns")),
                ("DuelProgressUI", Ui<TextMeshProUGUI>(menu, "Duel")), ("DuelBannerUI", Ui<Image>(menu, "Banner")), ("ZoneUIJkjk", Ui<TextMeshProUGUI>(menu, "Jkjk")));
            // The mode is chosen through a clicked button, as a player would choose it.
            Click(Button(menu, "Tutorial", () => modes.SelectGameMode("Tutorial")));
            // A bounded wait for the scene switch, so the test fails instead of hanging if the
            // scene never loads.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Shop Rework First", 300));

            // The first shop: its party slots (the shop drives them; here they are only what the tutorial points at),
            // the shop button and the point where the tutorial starts.
            SceneBasics();
            var shop = new GameObject("Shop Canvas");
            shop.AddComponent<RectTransform>();
            var owner = shop.AddComponent<ShopPartyCellOwner>();
            // The tutorial points at party slot 1, so at least two slots must exist and the
            // owner's list must keep this order.
            for (int i = 0; i < 4; i++)
            {
                var slot = Ui<RectTransform>(shop, "Party Slot " + i).gameObject.AddComponent<PartyHero>();
                slot.enabled = false;
                owner.HeroSlots.Add(slot);
            }
            Button shopButton = Ui<RectTransform>(shop, "Shop Button").gameObject.AddComponent<Button>();
            shopButton.gameObject.AddComponent<ShopMenuButton>();
            // CallAtStart makes the point start the first tutorial from its own Start, and the
            // following second lets that run.
            Build<TutorialPoint>(shop, "Tutorial Point", ("MyType", TutorialFlow.TutorialType.FIRST_TUTORIAL), ("CallAtStart", true));
            Engine.RunSeconds(1f);

            // The tutorial run uses the Tutorial mode on easy difficulty, and scene changes stay
            // blocked while it runs.
            Assert.Equal(("Tutorial", DifficultyOptions.Easy), (WickedSaveManager.CurrentGameMode, DifficultyManager.GetDifficultyEnum()));
            Assert.True(LoadSceneOnTrigger.BlockSceneChange);
            TutorialManager overlay = TutorialFlow.Instance.ActiveInstance;
            var balloon = (TMP_Text)Inspector.Get(overlay, "balloonText");
            Transform highlighted = (Transform)Inspector.Get(overlay, "tutorialParent");
            Assert.Equal("Welcome!", balloon.text);
            // While the first step shows, slot 1 sits under the overlay's highlight parent.
            Assert.Same(highlighted, owner.HeroSlots[1].transform.parent);
            // Two clicks pass "Welcome!" and "Your party" and reach the third phrase.
            ClickScreen();
            ClickScreen();
            Assert.Equal("Heroes go here", balloon.text);
            ClickScreen();
            Engine.RunSeconds(1f);

            // Done: the slot is back in the party and the next step points at the shop button, locked until it ends.
            Assert.Same(shop.transform, owner.HeroSlots[1].transform.parent);
            // A destroyed UnityEngine.Object converts to false, so this checks that the finished
            // overlay is gone.
            Assert.False(overlay);
            // The next step is a new overlay, so it is fetched again.
            overlay = TutorialFlow.Instance.ActiveInstance;
            Assert.Equal("Open the shop", ((TMP_Text)Inspector.Get(overlay, "balloonText")).text);
            Assert.Same(Inspector.Get(overlay, "tutorialParent"), shopButton.transform.parent);
            // The shop button stays non-interactable until its step is clicked through.
            Assert.False(shopButton.interactable);
            ClickScreen();
            Engine.RunSeconds(1f);
            Assert.True(shopButton.interactable);
            AssertRanClean();
        }

        [Fact]
        public void ACreditCellShowsItsPersonsThanks()
        {
            // Only suffixes 1 and 3 are registered, and the test expects them as the description
            // and flavour of the key "thanks_Ana" despite the different case.
            Phrases("EN", ("thanks_ana1", "Art and animation"), ("thanks_ana3", "Drew the king"));
            Start();
            var canvas = new GameObject("Credits");
            var credits = Build<CreditsScreen>(canvas, "Screen", ("NameTooltip", Ui<TextMeshProUGUI>(canvas, "Name")),
                ("DescriptionTooltip", Ui<TextMeshProUGUI>(canvas, "Description")), ("FlavorTooltip", Ui<TextMeshProUGUI>(canvas, "Flavor")),
                ("fixedText", Ui<TextMeshProUGUI>(canvas, "Fixed")));
            // The fixed text stays hidden until a cell is first shown.
            Assert.False(credits.fixedText.gameObject.activeSelf);
            var tooltip = Ui<TranslatedTooltip>(canvas, "Ana");
            tooltip.textKey = "thanks_Ana";
            var cell = Build<CreditCell>(tooltip.gameObject, "Cell", ("tooltip", tooltip));
            Click(Button(canvas, "Ana Button", () => cell.UpdateCell("")));
            // The shown name "Ana" matches both the object's name and the key's suffix.
            Assert.Equal(("Ana", "Art and animation", "Drew the king"), (credits.NameTooltip.text, credits.DescriptionTooltip.text, credits.FlavorTooltip.text));
            Assert.True(credits.fixedText.gameObject.activeSelf);
            AssertRanClean();
        }

        [Fact]
        public void TheVersionLabelShowsTheCleanVersionAndTheLinksOnlyLogTheirPages()
        {
            // The expected label "1.42" shows the "-x" part removed from "1.4-x2".
            Application.version = "1.4-x2";
            Start();
            var canvas = new GameObject("Menu Canvas");
            var version = Ui<TextMeshProUGUI>(canvas, "Version");
            Build<VersionMenuNumber>(canvas, "Version Number", ("text", version));
            Click(Button(canvas, "Store", Build<URLOpener>(canvas, "Store Link").OpenUrl));
            var wiki = Ui<Button>(canvas, "Wiki");
            wiki.gameObject.AddComponent<BRAVETOR.Utilities.HyperlinkButton>().Set("url", "https://example.org/wiki");
            Click(wiki);
            // A warning message with a Discord button, whose first button is clicked below.
            WarningManager.SetMessage("Come and talk");
            WarningManager.SetButtonDiscord();
            Click(((List<Button>)Inspector.Get(WarningManager.Instance, "buttons"))[0]);

            Assert.Equal("1.42", version.text);
            // Links are expected to appear only as OpenURL log lines, in the order store, wiki,
            // Discord.
            Assert.Equal(new[] { "OpenURL: https://store.steampowered.com/app/0000000/Just_King/", "OpenURL: https://example.org/wiki",
                "OpenURL: https://discord.gg/placeholder" }, Log.FindAll(line => line.StartsWith("OpenURL")));
            AssertRanClean();
        }
    }
}
