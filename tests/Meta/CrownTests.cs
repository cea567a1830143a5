/*
 * Checks the crowns that heroes and zones earn from clears recorded in ZonesManager.
 * CompleteZoneWithHero records a clear by one hero or a party at a difficulty. CompleteZone
 * records a zone beaten in combat, which opens the next. HeroCrownControllerDisplay colours one
 * image per zone: white where the hero has a crown, and the inactive colour otherwise. Restarts
 * check that clears, crowns and unlocks are saved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Meta
{
    public class CrownTests : MetaTest
    {
        private static readonly DifficultyOptions Normal = DifficultyOptions.Normal;

        // Job 44: a boss win crowns each hero of the party once; the hero's crown row lights that zone, kept across restarts.
        [Fact]
        public void BossWinCrownsThePartysHeroes()
        {
            Start();
            // Champ appears twice in the party but counts one crown for Frost.
            ZonesManager.Instance.CompleteZoneWithHero(ZoneId.Frost, Normal, new List<string> { "king", "champ", "champ" });
            Restart();

            var display = Ui<HeroCrownControllerDisplay>(new GameObject("Crowns"), "Display");
            display.innactive = Color.gray;
            display.crowns = Enumerable.Range(0, 5).Select(i => Ui<Image>(display.gameObject, "Crown " + i)).ToList();
            display.Setup(HeroDataManager.Instance.GetHeroByID("champ"));
            // Only image 1 is white, matching the single Frost crown at index 1 of GetHeroCrowns,
            // which lists the five zones in order.
            Assert.Equal(new[] { Color.gray, Color.white, Color.gray, Color.gray, Color.gray }, display.crowns.Select(c => c.color));
            Assert.Equal(new[] { 0, 1, 0, 0, 0 }, ZonesManager.GetHeroCrowns("champ").Select(c => c.Quantity));
            AssertRanClean();
        }

        // A zone gives 1 crown for any clear, 2 once its own heroes cleared it, 3 once every hero did: 15 at most.
        [Fact]
        public void CrownTiersUpToFifteen()
        {
            Start();
            var zones = ZonesManager.Instance;
            List<string> forest = zones.GetZone(ZoneId.Forest).BelongingHeroes.Select(hero => hero.ID).ToList();
            Assert.Equal("champ", forest[0]);
            // Champ alone on Hard, then every Forest hero but the last on Easy: still 1 crown,
            // because not all of the zone's own heroes have cleared it yet.
            zones.CompleteZoneWithHero(ZoneId.Forest, DifficultyOptions.Hard, "champ");
            zones.CompleteZoneWithHero(ZoneId.Forest, DifficultyOptions.Easy, forest.SkipLast(1).ToList());
            Assert.Equal(1, ZonesManager.GetZoneCrowns(ZoneId.Forest));
            // The last Forest hero completes the set, raising the zone to 2 crowns.
            zones.CompleteZoneWithHero(ZoneId.Forest, DifficultyOptions.Easy, forest.Last());
            Assert.Equal(2, ZonesManager.GetZoneCrowns(ZoneId.Forest));
            CrownDataPoint champ = ZonesManager.GetHeroCrowns("champ")[0];
            // Champ's Forest entry counts both clears it took part in and keeps Hard as its best,
            // not the later Easy.
            Assert.Equal((2, DifficultyOptions.Hard), (champ.Quantity, champ.HighestDifficulty));

            foreach (ZoneId zone in new[] { ZoneId.Forest, ZoneId.Frost, ZoneId.Deep, ZoneId.Koiland, ZoneId.Dreek })
            {
                zones.CompleteZoneWithHero(zone, Normal, HeroDataManager.HeroIDOrder);
            }
            Assert.Equal(3, ZonesManager.GetZoneCrowns(ZoneId.Forest));
            Assert.Equal(ZonesManager.GetMaxTotalCrowns(), ZonesManager.GetTotalCrowns());
            // Five zones at 3 crowns each give the maximum of 15.
            Assert.Equal(15, ZonesManager.GetTotalCrowns());
        }

        // Beating a zone in combat opens the next with a reward and a badge, once; the boss achievements reopen them on load.
        [Fact]
        public void BeatingAZoneUnlocksTheNextOnce()
        {
            Start();
            var zones = ZonesManager.Instance;
            var rewards = (List<RewardData>)Inspector.Get(Rewards, "rewards");
            // Only the true calls grant a reward and a badge, and the repeated Forest win grants
            // neither, which leaves one reward and the Frost badge. Frost's own win, without the
            // flag, still opens the third zone.
            zones.CompleteZone(zones.GetZone(ZoneId.Forest), true);
            zones.CompleteZone(zones.GetZone(ZoneId.Frost));
            zones.CompleteZone(zones.GetZone(ZoneId.Forest), true);
            Assert.Equal(new[] { ZoneStates.Beaten, ZoneStates.Beaten, ZoneStates.Unlocked, ZoneStates.Locked }, zones.ZonesData.Take(4).Select(z => z.Status));
            Assert.Single(rewards);
            Assert.Equal(new Dictionary<ZoneId, bool> { [ZoneId.Frost] = true }, zones.ZoneNotification);

            // From Boss1 alone the load rebuilds Forest beaten and Frost open, so Frost's unsaved
            // clear is gone and the third zone is locked again.
            AchievementManager.GetAchievement(AchievementCodes.Boss1).SetComplete();
            Restart();
            zones = ZonesManager.Instance;
            Assert.Equal(new[] { ZoneStates.Beaten, ZoneStates.Unlocked, ZoneStates.Locked }, zones.ZonesData.Take(3).Select(z => z.Status));
            Assert.True(zones.ZoneNotification[ZoneId.Frost]);
            AssertRanClean();
        }
    }
}
