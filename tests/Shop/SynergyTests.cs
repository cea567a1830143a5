/*
 * Tests for synergy counting. Recruiting heroes into shop slots sets SynergyManager's count for
 * each synergy. Those counts feed the strip's rows, the synergy window, tooltips and the bonus
 * given to combat units. Counts are read through Count and must follow sales to the Maw and moves
 * between slots.
 */
using System.Linq;
using Synergies;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.Shop
{
    public class SynergyTests : ShopTest
    {
        private static int Count(string synergy) => SynergyManager.Instance.GetSynergyAmount(Synergy(synergy));

        // Job 32: the party's synergies are counted for the strip, the synergy window and the combat bonus.
        [Fact]
        public void ThePartysSynergiesAreCountedShownAndGrantedByTier()
        {
            OpenShop();
            Recruit("archer", 0);
            Recruit("captain", 1);
            GiveTokens(Synergy("tough"), 3);
            Engine.RunFrames(2);

            // Archer and captain together give tough 2 and one each of hothands and protagonist.
            // Deep counts 0 but still has a key.
            Assert.Equal((2, 1, 1, 0), (Count("tough"), Count("hothands"), Count("protagonist"), Count("deep")));
            Assert.True(SynergyManager.Instance.SynergiesToAmount.ContainsKey(Synergy("deep")));

            VisualElement row = Shop.Strip.GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>("rows").hierarchy[0];
            // The first strip row's badge reads x3, and only the first two of its four pips carry
            // the mid class.
            Assert.Equal("x3", row.Q<Label>(className: "jk-row__badge").text);
            VisualElement pips = row.Q<VisualElement>(className: "jk-row__pips");
            Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => pips.hierarchy[i].Q<VisualElement>(className: "jk-pip--mid") != null));

            Shop.SynergyTab.SetActive(true);
            Engine.RunFrames(2);
            Assert.Contains("tough", Shop.SynergyList.GetChild(0).GetComponent<UI.SynergyDisplay>().GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text);

            // At a count of 2 the tooltip shows tier 1 and asks for two more heroes, matching tier
            // 2 at a count of 4.
            Assert.Equal("Tier 1\n(+2 heroes for next tier)", TooltipTextFormatting.SetUpSynergy(Synergy("tough"), 2)[1].Item1);
            var unit = new GameObject("Unit").AddComponent<EntityController>();
            unit.SetTeam(Teams.Party);
            SynergyManager.Instance.ReceiveSynergies(unit);
            // A party unit receives exactly one bonus child, at level 0.
            Assert.Equal(0, unit.GetComponentsInChildren<AttributeController>().Single(x => x.gameObject != unit.gameObject).GetLevel());
            AssertClean();
        }

        [Fact]
        public void TiersRiseWithTheHeroCountAndCountsFollowSalesAndSwaps()
        {
            OpenShop();
            foreach (var (id, slot) in new[] { ("archer", 0), ("captain", 1), ("cleric", 2), ("hoplite", 3) })
            {
                Recruit(id, slot);
            }
            var tough = Synergy("tough").GetComponent<SynergyBonusBase>();
            Assert.Equal(4, Count("tough"));
            // Tiers by count: 1 gives 0, 2 gives 1, 4 and 5 give 2, and 6 gives 3.
            Assert.Equal((0, 1, 2, 2, 3), (tough.GetCurrentTier(1), tough.GetCurrentTier(2), tough.GetCurrentTier(4), tough.GetCurrentTier(5), tough.GetCurrentTier(6)));
            Assert.StartsWith("(Tier Locked", TooltipTextFormatting.SetUpSynergy(Synergy("hothands"), 1)[1].Item1);

            // Selling the hero in slot 3 lowers tough from 4 to 3 and woodlander to 0. Moving the
            // hero in slot 0 to slot 3 then changes neither tough nor hothands.
            Drag(Shop.Party[3], Shop.Maw);
            Engine.RunFrames(2);
            Assert.Equal((3, 0), (Count("tough"), Count("woodlander")));

            Drag(Shop.Party[0], Shop.Party[3]);
            Assert.Equal((3, 1), (Count("tough"), Count("hothands")));
        }
    }
}
