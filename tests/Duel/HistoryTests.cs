/*
 * Plays two short duel runs, one lost and one won, and records each as it ends. It then builds a
 * history overlay, checks the order of its rows, and restarts to check that the records were
 * saved.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Duel
{
    public class HistoryTests : DuelTest
    {
        // Job 59: a run that ends is recorded with the parties of its last fight, newest first; the history overlay
        // lists the runs, and the history is kept in the global save for the next start.
        [Fact]
        public void EndedRunsAreListedNewestFirstAndKept()
        {
            Play();
            EnterDuels();
            // Each pass moves one turn on before recording, so the runs end at rounds 2 and 3,
            // which is what the kept cards show.
            foreach (bool victory in new[] { false, true })
            {
                DuelProgressManager.Instance.TurnVictory();
                DuelHistoryManager.Instance.RegisterParties();
                DuelHistoryManager.Instance.AddRun(victory);
            }

            // The overlay stays inactive until its fields are set, so the controller does not wake
            // up with empty references.
            var overlay = new GameObject("History");
            overlay.SetActive(false);
            var slot = BootAssets.Prefab("Match Row").AddComponent<MatchSlotController>();
            slot.RoundText = Boot.Ui<TextMeshProUGUI>(slot.gameObject, "Round");
            slot.DateText = Boot.Ui<TextMeshProUGUI>(slot.gameObject, "Date");
            slot.CrownImage = Boot.Ui<Image>(slot.gameObject, "Crown");
            // Four enemy portrait slots match the four enemy heroes that each kept card holds.
            slot.SlotEnemyHeroes = Enumerable.Range(0, 4).Select(i => Boot.Ui<EndCombatHudHero>(slot.gameObject, "Enemy " + i)).ToList();
            slot.SlotEnemyHeroes.ForEach(h => h.Set("heroImage", Boot.Ui<Image>(h.gameObject, "Portrait")));
            var list = Boot.Child(overlay, "List");
            var controller = Inspector.Deserialize(overlay.AddComponent<DuelHistoryOverlayController>())
                .Set("panel", Boot.Child(overlay, "Panel", false)).Set("matchSlot", slot).Set("slotList", list.transform);
            overlay.SetActive(true);
            controller.Activate();
            var rows = list.GetComponentsInChildren<MatchSlotController>();
            // Newest first: the won run leads with its crown shown, and the lost run follows with
            // its crown hidden.
            Assert.Equal(new[] { true, false }, rows.Select(r => r.CrownImage.gameObject.activeSelf));

            // The history must be saved before the restart, or the restarted game would have
            // nothing to load.
            WickedSaveManager.Instance.SaveAll();
            Restart();
            List<DuelMatchCard> kept = DuelHistoryManager.GetRunHistory(0, 5);
            Assert.Equal(new[] { (3, true, 4), (2, false, 4) }, kept.Select(m => (m.Round, m.Victory, m.EnemyHeroes.Count)));
            AssertRanClean();
        }
    }
}
