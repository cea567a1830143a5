/*
 * Covers the seasonal events and the Dreek zone's contest between two gods. StartInSeason keeps
 * the event in a field that the setup callback reads, so changing the field before a Restart
 * starts the next load in another season. The Xmas test builds a shop with a tree controller and a
 * Next button that counts its clicks. The Dreek tests build a shop tab strip, a score panel with a
 * speech balloon per god, and fights whose fallen followers carry a god tag. The contest lives in
 * DreekProgressController and carries scores from fight to fight and across restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using TabType = ShopMenuTabSwapper.ShopMenuTabSwapperType;

namespace Tests.Meta
{
    public class EventTests : MetaTest
    {
        private EventOptions season;

        private void StartInSeason(EventOptions options)
        {
            season = options;
            // The lambda reads the field, not the argument, so setting season later changes the
            // event at the next Restart.
            Start(setup: s => s.Get<EventSetter>().Event = season);
        }

        /// <summary>
        /// Enters a map node of that layer.
        /// </summary>
        private static void ReachLayer(int layer)
        {
            // The tests use layer 11 as the Xmas event's last shop and layer 6 as an act change.
            var node = new GameObject("Node").AddComponent<BRAVETOR.Levels.MapNode>();
            node.Layer = layer;
            MapGlobalInfo.ProgressToLayer(node);
        }

        // Job 52: the season set on the event setter grants its king skin once after loading, and shows its objects.
        [Fact]
        public void SeasonGrantsItsKingSkinAndShowsItsObjects()
        {
            StartInSeason(EventOptions.Halloween);
            var rewards = (List<RewardData>)Inspector.Get(Rewards, "rewards");
            // Halloween unlocks the king's skin at index 3 and queues a single reward.
            Assert.True(SkinManager.IsSkinUnlocked(SkinManager.GetHeroSkin("king", 3)));
            Assert.True(DifficultyManager.HasNewEvent);
            Assert.Single(rewards);
            var pumpkins = new GameObject("Pumpkins");
            // Each ActivateOnGlobalEvent keeps its object active only when its chosenEvent is the
            // running event; one step lets both react.
            Inspector.Deserialize(pumpkins.AddComponent<ActivateOnGlobalEvent>()).Set("chosenEvent", EventOptions.Halloween);
            var snow = new GameObject("Snow");
            Inspector.Deserialize(snow.AddComponent<ActivateOnGlobalEvent>()).Set("chosenEvent", EventOptions.Xmas);
            Engine.Step();
            Assert.Equal((true, false), (pumpkins.activeSelf, snow.activeSelf));

            Restart();
            // The same season again after a restart is not new and grants no second reward.
            Assert.False(DifficultyManager.HasNewEvent);
            Assert.Empty((List<RewardData>)Inspector.Get(Rewards, "rewards"));
            // Switching the field makes the next load run in Xmas, which counts as a new event and
            // unlocks king skin 1.
            season = EventOptions.Xmas;
            Restart();
            Assert.True(DifficultyManager.HasNewEvent);
            Assert.True(SkinManager.IsSkinUnlocked(SkinManager.GetHeroSkin("king", 1)));
            AssertRanClean();
        }

        // The duel arena shows the arena's zone art, Halloween's own art, or the zone art with Xmas's objects.
        [Fact]
        public void ArenaArtFollowsTheArenaAndTheSeason()
        {
            // The arena is set on the server settings before Start so the server reports 6 to
            // DuelServerComs.CurrentArena.
            ServerSettings.Arena = 6;
            StartInSeason(EventOptions.None);
            // The server answers in real time, so frames are stepped against the clock until the
            // arena arrives.
            Assert.True(RunUntilReal(() => DuelServerComs.CurrentArena == 6));
            // Builds a fresh ArenaSwapper under the given event and returns its background sprite
            // name, then the sorted names of its active direct children, leaving out Front.
            string Arena(EventOptions options)
            {
                EventSetter.Instance.Event = options;
                var go = new GameObject("Arena");
                var swapper = Inspector.Deserialize(go.AddComponent<ArenaSwapper>());
                swapper.Set("backgroundRenderer", go.AddComponent<SpriteRenderer>()).Set("foregroundRenderer", Child(go, "Front").AddComponent<SpriteRenderer>());
                foreach (string list in new[] { "backgroundsList", "foregroundsList", "eventBackgroundsList", "eventForegroundsList" })
                {
                    // Five sprites per list, named by list and index, so the result shows which
                    // list and slot were picked.
                    swapper.Set(list, Enumerable.Range(0, 5).Select(i => BootAssets.Sprite(list + i)).ToList());
                }
                swapper.Set("zoneSpecificObjects", Enumerable.Range(0, 5).Select(i => Child(go, "zone" + i, false)).ToList())
                    .Set("eventSpecificObjects", Enumerable.Range(0, 2).Select(i => Child(go, "event" + i, false)).ToList());
                Engine.Step();
                IEnumerable<string> shown = go.GetComponentsInChildren<Transform>().Where(t => t.parent == go.transform && t.name != "Front").Select(t => t.name);
                return string.Join(" ", shown.OrderBy(n => n).Prepend(go.GetComponent<SpriteRenderer>().sprite.name));
            }

            // With arena 6 the zone art and zone object come from slot 1. Halloween uses slot 0 of
            // its event lists and shows no zone object. Xmas keeps the zone art and adds event
            // object 1.
            Assert.Equal("backgroundsList1 zone1", Arena(EventOptions.None));
            Assert.Equal("eventBackgroundsList0 event0", Arena(EventOptions.Halloween));
            Assert.Equal("backgroundsList1 event1 zone1", Arena(EventOptions.Xmas));
        }

        // On the Xmas event's last shop, Next sleeps once under the tree: the points turn into three gifts, then Next
        // works again.
        [Fact]
        public void SleepingUnderTheTreeTurnsPointsIntoGifts()
        {
            ItemData present = Item("Present", "epic");
            ItemData lootbox = Item("Lootbox", "epic");
            // The item list in place of the boot's: the gifts are drawn from it.
            Start(a =>
            {
                a.Items.Clear();
                a.Items.AddRange(new[] { Item("Stick", "common"), Item("Ring", "rare") });
            });
            // The Xmas modifier, layer 11 and 25 points set up the last shop before the tree is
            // built.
            DifficultyManager.SetModifierStatus(DifficultyModifierOptions.XmasEvent, true);
            ReachLayer(11);
            XmasPermanence.ActualPoints = 25;

            var shop = new GameObject("Shop");
            // The shop stays inactive until every field is set, so the tree controller starts with
            // them filled.
            shop.SetActive(false);
            var counter = shop.AddComponent<Counter>();
            var tree = Inspector.Deserialize(shop.AddComponent<xmasTreeController>());
            // Next adds to the counter, so the test can see whether the tree takes a click for
            // itself.
            Button next = Wired(shop, "Next", counter, nameof(Counter.Add));
            ShopItemCellImage Cell(string name)
            {
                var cell = Inspector.Deserialize(Child(shop, name).AddComponent<ShopItemCellImage>());
                return cell.Set("itemImage", Ui<Image>(cell.gameObject, "Image"));
            }
            var slots = new List<PartyItem>();
            for (int i = 0; i < 3; i++)
            {
                slots.Add(Inspector.Deserialize(Child(shop, "Gift " + i).AddComponent<PartyItem>()).Set("cellImage", Cell("Gift Image " + i)));
            }
            tree.Set("nextButton", next).Set("itemSlot", slots).Set("itemImage", Enumerable.Range(0, 3).Select(i => Cell("Preview " + i)).ToList())
                .Set("particleEffect", Prefab("Sparkles").AddComponent<ParticleSystem>()).Set("pivot", shop.transform)
                .Set("treeArtProgress", Enumerable.Range(0, 6).Select(i => BootAssets.Sprite("tree" + i)).ToList()).Set("treeImage", Ui<Image>(shop, "Tree"))
                .Set("itemCoalRef", Item("Coal", "common")).Set("itemLootboxRef", lootbox).Set("itemDuelPresentRef", present)
                .Set("sleepVisualBtn", Child(shop, "Sleep")).Set("continueBtnText", Child(shop, "Continue"));
            shop.SetActive(true);
            Engine.Step();

            // The first Next goes to the sleep and not the counter: the points become two Presents
            // and a Ring, the points are spent and HasSlept is set.
            Click(next);
            Engine.RunSeconds(1);
            Assert.Equal(new[] { "Present", "Present", "Ring" }, BagData.Instance.XmasItems.Select(i => i.Name));
            Assert.Equal(new[] { "Present", "Present", "Ring" }, slots.Select(s => s.ItemDataL.Name));
            Assert.Equal((0, true, 0), (XmasPermanence.ActualPoints, XmasPermanence.HasSlept, counter.Count));
            // The second click, five seconds later, reaches the counter, and the gifts stay in the
            // bag.
            Engine.RunSeconds(5);
            Click(next);
            Engine.RunSeconds(1);
            Assert.Equal(1, counter.Count);
            Assert.Equal("Present", BagData.Instance.XmasItems[0].Name);
            AssertRanClean();
        }

        private void StartInDreek()
        {
            Start();
            // The tests set Dreek as the current zone for the shop tab, the score panel and
            // scoring fights.
            ZonesManager.Instance.SetCurrentZone(ZoneId.Dreek);
        }

        /// <summary>
        /// The Dreek shop's score panel and its BossesZ5 tab.
        /// </summary>
        private static DreekShopScore ScorePanel(GameObject shop)
        {
            // The panel starts inactive and is switched on only after its slots, icons and
            // balloons are assigned.
            GameObject go = Child(shop, "Dreek Score", false);
            var panel = Inspector.Deserialize(go.AddComponent<DreekShopScore>()).Set("text", Ui<TextMeshProUGUI>(go, "Score"));
            foreach (string side in new[] { "red", "blue" })
            {
                panel.Set(side + "GodSlots", Enumerable.Range(0, 2).Select(i => Ui<Image>(go, side + " slot " + i)).ToList())
                    .Set(side + "GodIcons", Enumerable.Range(0, 2).Select(i => Ui<Image>(go, side + " icon " + i)).ToList());
                foreach (Image slot in (List<Image>)Inspector.Get(panel, side + "GodSlots"))
                {
                    // Each red and blue god slot gets a bless tooltip.
                    slot.gameObject.AddComponent<DreekBlessTooltip>();
                }
                var balloon = Inspector.Deserialize(Child(go, side + " balloon").AddComponent<DreekScoreSpeechBalloon>());
                // The inner balloon starts inactive; Said reads a god as speaking only while it is
                // active.
                balloon.Set("balloon", Child(balloon.gameObject, "Balloon", false)).Set("textBox", Ui<TextMeshProUGUI>(balloon.gameObject, "Text"));
                panel.Set(side + "Ballon", balloon);
            }
            go.SetActive(true);
            return panel;
        }

        private static string Said(DreekShopScore panel, string side)
        {
            Transform balloon = panel.transform.Find(side + " balloon");
            // A hidden balloon gives null, so a silent god compares as null.
            return balloon.Find("Balloon").gameObject.activeSelf ? balloon.GetComponentInChildren<TMP_Text>().text : null;
        }

        /// <summary>
        /// A Dreek fight: followers of each god fall, then the fight is won.
        /// </summary>
        private static DreekGodScore Fight(int red, int blue)
        {
            // The arena is stepped once so it is running before the eliminations are reported.
            var arena = new GameObject("Dreek Arena").AddComponent<DreekGodScore>();
            Engine.Step();
            foreach (string tag in Enumerable.Repeat("redGod", red).Concat(Enumerable.Repeat("blueGod", blue)))
            {
                var follower = new GameObject(tag).AddComponent<EntityController>();
                follower.Tags.Add(tag);
                // Each follower is reported as a quest elimination that carries its god tag.
                QuestManager.QuestProgressElimination(follower);
            }
            // Invoking the combat-end event with true ends the fight as won; blessings and curses
            // spawn under the returned arena.
            CombatSpawner.OnBeforeCombatEnd?.Invoke(true);
            return arena;
        }

        /// <summary>
        /// Skip(1) drops the arena's own transform, which GetComponentsInChildren lists first.
        /// </summary>
        private static IEnumerable<string> Spawned(DreekGodScore arena) => arena.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name);

        // Job 53: in Dreek the shop shows the BossesZ5 tab and the gods' score; a won fight scores a round for the god whose
        // followers fell most, and the winner speaks in the next shop.
        [Fact]
        public void DreekFightsScoreRoundsForTheGods()
        {
            StartInDreek();
            Lean.Localization.LeanLocalization.AddPhrase("EN", "DreekScoreBalloonWinRed", "Red wins!");
            var shop = new GameObject("Shop");
            GameObject tabStrip = Child(shop, "Tabs", false);
            var tabs = tabStrip.AddComponent<ShopMenuTabSwapper>();
            // The tab entry type is nested and non-public, so it is built through reflection and
            // stored in a dictionary of the matching generic type.
            Type auxType = typeof(ShopMenuTabSwapper).GetNestedType("ShopMenuTabSwapperAux", BindingFlags.NonPublic);
            object bosses = Activator.CreateInstance(auxType);
            auxType.GetField("ButtonRef").SetValue(bosses, Ui<Button>(tabStrip, "BossesZ5"));
            auxType.GetField("ScreenRef").SetValue(bosses, Child(tabStrip, "Bosses Screen"));
            var relations = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(TabType), auxType));
            relations[TabType.BossesZ5] = bosses;
            tabs.Set("buttonRelations", relations).Set("tabMenu", Child(tabStrip, "Strip"));
            tabStrip.SetActive(true);
            // In Dreek the enabler shows the BossesZ5 tab.
            Child(shop, "Enabler").AddComponent<DreekTabEnabler>();
            DreekShopScore panel = ScorePanel(shop);
            Engine.RunFrames(2);
            Assert.True(tabs.IsTabShown(TabType.BossesZ5));
            // The score reads red x blue and starts at 0x0.
            Assert.Equal("0x0", panel.GetComponentInChildren<TMP_Text>().text);

            UnityEngine.Object.Destroy(shop);
            // Two red followers fall against one blue, so red takes the round and the next shop
            // shows 1x0.
            Fight(2, 1);
            Assert.Equal(0, ProgressManager.Instance.lastTrophyTo);
            panel = ScorePanel(new GameObject("Shop"));
            Engine.RunFrames(2);
            Assert.Equal("1x0", panel.GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("Red wins!", Said(panel, "red"));
            Assert.Equal(-1, DreekProgressController.LastWin);
            AssertRanClean();
        }

        // After three rounds the leader blesses and the other god curses each Dreek fight; the act change keeps that result
        // as the previous one; the contest is saved with the run; the panel is not shown outside Dreek.
        [Fact]
        public void DreekLeaderBlessesAfterThreeRoundsAndIsRemembered()
        {
            StartInDreek();
            // SetUp starts the contest before the fights.
            DreekProgressController.SetUp();
            Fight(1, 0);
            Fight(0, 0);
            // One round is scored after two fights: the fight with no fallen followers scored
            // nothing, so the minimum is not reached.
            Assert.False(DreekProgressController.IsOverMinimum);
            Fight(0, 2);
            // This fourth fight scores the third round (red 1, blue 2) but spawns nothing.
            // Blessings begin with the next fight.
            Assert.Empty(Spawned(Fight(0, 1)));
            Assert.Equal((1, 2, DreekProgressController.Blue), (DreekProgressController.RedScore, DreekProgressController.BlueScore, DreekProgressController.ScoreResult.Item1));
            // Null entries map to null so that the array keeps its indexes.
            string[] blessed = DreekProgressController.GetDreekBlessDatas().Select(g => g ? g.name : null).ToArray();
            // With blue leading, the next fight spawns entry 0 of GetDreekBlessDatas as a curse
            // and entry 2 as a bless.
            Assert.Equal(new[] { blessed[0] + " curse(Clone)", blessed[2] + " bless(Clone)" }, Spawned(Fight(0, 0)));

            // Reaching layer 6 changes the act before the restart. Scores go back to 0-0, and the
            // last result moves to the second slot, with Draw in the first.
            ReachLayer(6);
            Restart();
            Assert.Equal(((0, 0), (DreekProgressController.Draw, DreekProgressController.Blue)), ((DreekProgressController.RedScore, DreekProgressController.BlueScore), DreekProgressController.ScoreResult));
            // The odd entries now hold the previous act's cursed and blessed gods, and they
            // survive the restart.
            Assert.Equal(new[] { blessed[0], blessed[2] }, DreekProgressController.GetDreekBlessDatas().Where((_, i) => i % 2 == 1).Select(g => g.name));

            // Outside Dreek a new score panel removes itself, and the destroyed object compares
            // false.
            MapGlobalInfo.zone = ZoneId.Forest;
            DreekShopScore outside = ScorePanel(new GameObject("Shop"));
            Engine.Step();
            Assert.False(outside);
        }
    }
}
