/*
 * Tests daily quests: how they are shown on the book's page, rerolled, renewed at the day break,
 * and which game events each quest counts. Page and popup objects are put together by hand from
 * prefabs, with private fields filled through Inspector. Other checks call QuestManager and the
 * quest objects directly. Restart with an edit changes the saved QuestManager data between runs to
 * stand for a day passing and for odd saves. Start must run first in each test, since the managers
 * come from the boot scene it builds.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Meta
{
    public class QuestTests : MetaTest
    {
        /// <summary>
        /// Four daily ids with three active at a time, so exactly one id is free for a reroll to
        /// bring in.
        /// </summary>
        private static readonly string[] DailyIds = { "winWithHeroX", "eliminateNanas", "eliminateHeroes", "upgradeLevel3" };

        /// <summary>
        /// The book's quest page: one cell per active quest, each with its reroll button wired as the prefab has it.
        /// </summary>
        private static QuestDisplay QuestPage()
        {
            // The template cell: its reroll button calls the cell's Reroll through a serialized
            // listener, the way a click in the game reaches it.
            GameObject cell = Prefab("QuestCell");
            var cellScript = Inspector.Deserialize(cell.AddComponent<QuestDisplayCell>());
            cellScript.Set("questPromptText", Ui<TextMeshProUGUI>(cell, "Prompt")).Set("rewardText", Ui<TextMeshProUGUI>(cell, "Reward"))
                .Set("progressCounterText", Ui<TextMeshProUGUI>(cell, "Progress")).Set("progressBar", Ui<Slider>(cell, "Bar"))
                .Set("repeatableSlot", Wired(cell, "Reroll", cellScript, nameof(QuestDisplayCell.Reroll)));
            GameObject none = Prefab("NoQuest");
            Inspector.Deserialize(none.AddComponent<QuestNoQuest>()).Set("comebackTime", Ui<TextMeshProUGUI>(none, "Time"));

            var page = new GameObject("Quests");
            // Inactive until displayCellRef, noQuest, cellsPanel and the tab are set, so the page
            // wakes with every reference in place.
            page.SetActive(false);
            var display = Inspector.Deserialize(page.AddComponent<QuestDisplay>()).Set("displayCellRef", cellScript)
                .Set("noQuest", none.GetComponent<QuestNoQuest>()).Set("cellsPanel", Child(page, "Cells")).Set("questTabButn", Ui<Button>(page, "Tab"));
            page.SetActive(true);
            return display;
        }

        private static QuestDisplayCell[] Cells(QuestDisplay page) => page.GetComponentsInChildren<QuestDisplayCell>();

        // Job 46: three dailies on the book's page, one reroll a day from a cell's button, a finished quest pays account XP.
        [Fact]
        public void DailyQuestsRerollAndPayXP()
        {
            Start();
            // The popup manager gets a popup template with its own text, so a finished quest's
            // popup can be found and read at the end.
            var popups = Inspector.Deserialize(new GameObject("QuestPopUps").AddComponent<QuestPopUpManager>());
            GameObject popupPrefab = Prefab("QuestPopUp");
            popupPrefab.AddComponent<RectTransform>();
            popups.Set("questPopUpRef", Inspector.Deserialize(popupPrefab.AddComponent<QuestPopUp>()).Set("questText", Ui<TextMeshProUGUI>(popupPrefab, "Text")));
            // The prompt holds a {total} placeholder; the final assertion expects it replaced by
            // the quest's TotalProgress.
            Lean.Localization.LeanLocalization.AddPhrase("EN", "questPrompt_upgradeLevel3", "Raise {total} heroes to level 3");
            QuestDisplay page = QuestPage();
            Engine.Step();

            List<QuestData> quests = QuestManager.ActiveQuests.ToList();
            Assert.Equal(3, quests.Select(q => q.ID).Distinct().Count());
            Assert.All(quests, q => Assert.Contains(q.Reward, new[] { 200, 250, 300 }));
            QuestDisplayCell[] cells = Cells(page);
            Assert.Equal(3, cells.Length);
            Assert.All(cells, c => Assert.True(c.GetRerollBtn().IsInteractable() && c.GetRerollBtn().gameObject.activeInHierarchy));

            // A cell not holding the upgrade quest is rerolled, so that quest stays active for the
            // XP check below.
            QuestDisplayCell rerolled = cells.First(c => !((QuestData)Inspector.Get(c, "questData")).ID.Equals("upgradeLevel3"));
            string oldId = ((QuestData)Inspector.Get(rerolled, "questData")).ID;
            Click(rerolled.GetRerollBtn());
            Engine.Step();
            // The only new id must be the one daily that was not active before; for example, if
            // the first three were active, only "upgradeLevel3" may be added.
            Assert.Equal(DailyIds.Except(quests.Select(q => q.ID)), QuestManager.ActiveQuests.Select(q => q.ID).Except(quests.Select(q => q.ID)));
            Assert.DoesNotContain(oldId, QuestManager.ActiveQuests.Select(q => q.ID));
            // One reroll turns off every cell's reroll button, not just the clicked one.
            Assert.All(Cells(page), c => Assert.False(c.GetRerollBtn().interactable));

            QuestData upgrade = QuestManager.ActiveQuests.Single(q => q.ID == "upgradeLevel3");
            HeroDataRework hero = HeroDataManager.Instance.GetHeroByID("champ");
            // Each pass sets level 2 then 3, so each pass is one upgrade reaching level 3, and
            // TotalProgress passes finish the quest.
            for (int i = 0; i < upgrade.TotalProgress; i++)
            {
                hero.Level = 2;
                hero.Level = 3;
            }
            // A few frames let the payout and the popup happen before they are checked.
            Engine.RunFrames(3);
            // XP equals the reward, which holds only because the account starts at zero XP.
            Assert.Equal(upgrade.Reward, AccountManager.GetCurrentXP());
            Assert.Equal(1, FunStuffProgression.GetCounter(FunStuffCounterTypes.QuestCompletes));
            Assert.Equal($"Raise {upgrade.TotalProgress} heroes to level 3", Object.FindObjectOfType<QuestPopUp>().GetComponentInChildren<TMP_Text>().text);
            AssertRanClean();
        }

        // A finished daily waits for the day break; on the next day it and unplayable saved quests are replaced, the
        // reroll comes back, other events' quests are dropped.
        [Fact]
        public void DailiesRenewAtTheDayBreak()
        {
            Start();
            QuestData done = QuestManager.ActiveQuests[0];
            QuestManager.RerollQuest(QuestManager.ActiveQuests[1]);
            done.ProgressQuest(done.TotalProgress);
            // Before the day break the finished quest stays, the list keeps three and the spent
            // reroll stays spent.
            QuestManager.DailyUpdate();
            Assert.Equal(3, QuestManager.ActiveQuests.Count);
            Assert.False(QuestManager.CanReroll);
            Assert.InRange(QuestManager.GetDailyTimeRemaining, 1, TimeToSeconds.Days);
            string kept = QuestManager.ActiveQuests[2].ID;

            // Server time is taken before the restart so both timestamps can be put a minute in
            // the past, as if the day break had already gone by.
            long now = Steamworks.SteamUtils.GetServerRealTime();
            Restart(global =>
            {
                var saved = (JObject)global["QuestManager"];
                saved["nextDailyTimestamp"] = now - 60;
                saved["nextRerollTimestamp"] = now - 60;
                // The second saved quest's rules are overwritten so it becomes one of the
                // unplayable quests the test expects replaced.
                saved["SavedQuests"][1]["ValidatorData"] = JArray.FromObject(new[] { new QuestValidatorSave(0, new List<string> { "" }) });
                // Adds quests for events 2 and 3; only event3 is still there after loading, so
                // event2 is dropped.
                foreach (int eventId in new[] { 2, 3 })
                {
                    ((JArray)saved["SavedQuests"]).Add(JToken.FromObject(new QuestSave { ID = "event" + eventId, QuestType = QuestType.Generic, EventType = QuestEventType.Event, EventID = eventId, TotalProgress = 5 }));
                }
            });

            List<QuestData> quests = QuestManager.ActiveQuests;
            // The quest that was kept stays first, followed by event3.
            Assert.Equal(new[] { kept, "event3" }, quests.Take(2).Select(q => q.ID));
            // Three new unfinished dailies plus event3 make four quests, so the finished daily is
            // gone.
            Assert.Equal(3, quests.Count(q => q.EventType == QuestEventType.Repeatable && !q.CheckComplete()));
            Assert.Equal(4, quests.Count);
            Assert.True(QuestManager.CanReroll);
            Assert.InRange(QuestManager.GetDailyTimeRemaining, 1, TimeToSeconds.Days);
        }

        // Each quest counts only the events its rules accept: enemy nanas, upgrades that reach level 3, wins with its hero,
        // sales of its item, its own event; nothing counts in creative runs, a finished quest stops counting.
        [Fact]
        public void QuestsCountOnlyWhatTheirRulesAccept()
        {
            Start();
            // Every quest here needs 9, so the single counts below never finish one by accident.
            QuestData Quest(QuestType type, params QuestValidatorSave[] rules) =>
                QuestFactory.Create(new QuestSave { QuestType = type, TotalProgress = 9, ValidatorData = rules.ToList() });
            QuestData nanas = Quest(QuestType.Elimination, new QuestValidatorSave(1), new QuestValidatorSave(0, new List<string> { "nana" }));
            QuestData upgrades = Quest(QuestType.Upgrade, new QuestValidatorSave(0, new List<string> { "3" }));
            QuestData wins = Quest(QuestType.WinCon, new QuestValidatorSave(1, new List<string> { "archer" }));
            QuestData sales = Quest(QuestType.ItemSell, new QuestValidatorSave(0, new List<string> { "7" }));
            QuestData lovers = Quest(QuestType.Generic, new QuestValidatorSave(0, new List<string> { "cupidValentine" }));
            EntityController Unit(int team, string tag)
            {
                var unit = new GameObject(tag).AddComponent<EntityController>();
                unit.SetTeam(team);
                unit.Tags.Add(tag);
                return unit;
            }

            // An enemy-team nana, a nana on team 1 and an enemy goblin; only one of the three
            // counts.
            foreach (EntityController unit in new[] { Unit(2, "nana"), Unit(1, "nana"), Unit(2, "goblin") })
            {
                QuestManager.QuestProgressElimination(unit);
            }
            HeroDataRework hero = HeroDataManager.Instance.GetHeroByID("champ");
            // Levels 2, 3, 3, 1: only one change counts as an upgrade.
            foreach (int level in new[] { 2, 3, 3, 1 })
            {
                hero.Level = level;
            }
            // A party of champ and a null slot wins without counting; adding archer makes the
            // second win count.
            PartyData.Instance.HeroesRework = new List<HeroDataRework> { hero, null };
            QuestManager.QuestProgressWin();
            PartyData.Instance.HeroesRework.Add(HeroDataManager.Instance.GetHeroByID("archer"));
            QuestManager.QuestProgressWin();
            // Only the sale of item 7 counts.
            foreach (string id in new[] { "6", "7" })
            {
                ItemData item = Item("Sold", "common");
                item.ID = id;
                QuestManager.OnItemEvent?.Invoke(new QuestSellItemPayload(item));
            }
            // Only the "cupidValentine" event counts for this quest.
            foreach (string id in new[] { "bardValentine", "cupidValentine" })
            {
                QuestManager.OnGeneric?.Invoke(new QuestGenericPayload { EventID = id });
            }
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { nanas, upgrades, wins, sales, lovers }.Select(q => q.CurrentProgress));

            PartyData.Instance.HeroesRework = new List<HeroDataRework>();
            // With creative mode on, the nana kill below is not counted.
            DifficultyManager.SetModifierStatus(DifficultyModifierOptions.CreativeMode, true);
            QuestManager.QuestProgressElimination(Unit(2, "nana"));
            Assert.Equal(1, nanas.CurrentProgress);
            DifficultyManager.SetModifierStatus(DifficultyModifierOptions.CreativeMode, false);
            // Eight more bring the quest to 9 of 9; the next kill leaves it at 9.
            nanas.ProgressQuest(8);
            QuestManager.QuestProgressElimination(Unit(2, "nana"));
            Assert.Equal(9, nanas.CurrentProgress);
            Assert.True(nanas.CheckComplete());
        }
    }
}
