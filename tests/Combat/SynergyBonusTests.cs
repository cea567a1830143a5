using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    /// <summary>
    /// Job 32 in a fight: the boot's synergy bonuses, each reached by two copies of the roster's hero that holds it, as
    /// the shop can sell a party hero again.
    /// </summary>
    public class SynergyBonusTests : CombatTest
    {
        private HeroDataRework Holder(string synergy) => Game.Assets.DefaultHeroes.Single(h => h.HeroSynergies.Any(s => s.ID == synergy));

        private static float Stat(Component unit, string key) => unit.GetComponent<AttributeController>().GetAttribute(key).Mult;

        /// <summary>
        /// A fight of two holders of each synergy against one goblin that neither falls nor hurts, with a pet of the
        /// party's on the field.
        /// </summary>
        private Health LongFight(params string[] synergies)
        {
            Enemy(Goblin(100000, 0), "goblin");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(100, synergies.SelectMany(x => new[] { Holder(x), Holder(x) }).ToArray());
            StartFight(CombatDifficulties.Normal1);
            return Spawn(Unit("Pet", 100, "pet"), Vector2.zero, Teams.Party);
        }

        // The boot's own stage: the protagonists' haste follows the enemies near them, and the won fight pays the shady
        // business's interest (a tenth of the gold, three at most), which the results show.
        [Fact]
        public void AWonFightPaysTheShadyInterestAndProtagonistsHasteFollowsTheEnemiesNear()
        {
            EnterZone();
            SetParty(100, Holder("protagonist"), Holder("protagonist"), Holder("shadybusiness"), Holder("shadybusiness"));
            ShopData.Instance.Gold = 30;

            StartFight(CombatDifficulties.Normal1);
            EntityController captain = null;
            BuffBase counter = null;
            Assert.True(Engine.RunUntil(() => (captain = Units(Teams.Party).FirstOrDefault(u => u.IsOfTag("protagonist")))
                && captain.GetComponent<BuffController>().TryGetBuff("Protagonist", out counter), 1800));
            Assert.Equal(20f * ((GenericCounterBuff)counter).counter, Stat(captain, "cdr"));

            Assert.True(Engine.RunUntil(() => ResultsScreen, 3600));
            Assert.Equal(30 + 3 + 7, ShopData.Instance.Gold);
            Assert.Contains(Object.FindObjectsOfType<EndCombatHudGoldIncome>(), x => ((TMP_Text)Inspector.Get(x, "goldTextIncome")).text.StartsWith("Suspicious Bag <color=#2f5>+3"));
            Assert.True(Engine.RunUntil(() => Stat(captain, "cdr") == 0, 60));
            Assert.Empty(Exceptions);
        }

        // What the strategists and hot hands put on the field is the party's: its units standing in the zone take it
        // and each gets the damage buff; a pet touching the hot hand gets its haste.
        [Fact]
        public void ThePartyTakesTheStrategistsZoneForDamageAndAPetTheHotHandForHaste()
        {
            Health pet = LongFight("strategist", "hothands");
            Assert.True(Engine.RunUntil(() => Object.FindFirstObjectByType<StrategistCapture>(), 600));
            DummyProjectile hand = Object.FindObjectsOfType<DummyProjectile>().Single(x => x.name == "Hot Hand(Clone)");
            pet.transform.position = hand.transform.position;
            // The player steers the king, and his heroes with him, into the zone.
            KingController.Instance.transform.position = Object.FindFirstObjectByType<StrategistCapture>().transform.position;

            Assert.True(Engine.RunUntil(() => !hand, 60));
            Assert.Equal(10f, Stat(pet, "cdr"));
            Assert.True(Engine.RunUntil(() => Units(Teams.Party).All(u => u.GetComponent<BuffController>().TryGetBuff("Strategist", out _)), 600));
            Assert.Equal(0.5f, Stat(KingController.Instance, "dmg"));
            Assert.Empty(Exceptions);
        }

        // Each clue a pet finds grows the woodlanders' stump a stage; the sixth raises the sanctuary, which heals the party.
        [Fact]
        public void APetFindingTheWoodlandersSixCluesRaisesTheSanctuaryWhichHealsTheParty()
        {
            Health pet = LongFight("woodlander");
            Health king = KingController.Instance.GetComponent<Health>();
            king.TakeDamage(new DamagePayload(50, null));
            float wounded = king.GetPercentage();
            DummyProjectile Clue() => Object.FindObjectsOfType<DummyProjectile>().SingleOrDefault(x => x.name == "Clue(Clone)");

            for (int stage = 1; stage <= 6; stage++)
            {
                Assert.True(Engine.RunUntil(() => Clue(), 600));
                pet.transform.position = Clue().transform.position;
                Assert.True(Engine.RunUntil(() => Object.FindFirstObjectByType<WoodlandsTreeStump>().GetComponent<SpriteRenderer>().sprite.name == "Tree Stump " + stage, 60));
            }
            Assert.True(king.GetPercentage() > wounded);
            Assert.True(Object.FindFirstObjectByType<WoodlandsTreeStump>().transform.Find("Healing Ground").gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }
    }
}
