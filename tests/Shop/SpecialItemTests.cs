/*
 * Tests for items whose effect shows only in a fight, run on the combat fixture rather than the
 * shop fixture. Each test equips copies of item prefabs on party heroes and stages a fight. It
 * then runs engine frames until a condition holds within a frame limit. Last it checks gold,
 * items, buffs, attributes or spawned objects, and expects no recorded exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    /// <summary>
    /// The boot's items whose effect plays in a fight, on the combat fixture's fight.
    /// </summary>
    public class SpecialItemTests : Tests.Combat.CombatTest
    {
        /// <summary>
        /// Finds an item prefab by exact name; First throws if none matches, so the test fails
        /// there.
        /// </summary>
        private static ItemData Item(string name) => ItemManager.Instance.itemList.First(x => x.Name == name);

        private static ItemData Equip(HeroDataRework hero, ItemData prefab)
        {
            // A copy is made under the bag's item holder before the hero takes it, so the prefab
            // itself is never equipped.
            ItemData item = Object.Instantiate(prefab, BagData.Instance.ItemHolder);
            hero.AddItem(item);
            return item;
        }

        private void WinAFight()
        {
            // Stages one goblin in a single wave and waits at most 1800 frames for the results
            // screen; a fight that never ends fails the assert.
            Enemy(Goblin(5), "goblin");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => ResultsScreen, 1800));
        }

        // Job 30: a piggy bank pays out and is spent at the end of a won fight; a glass shiv breaks and stays broken.
        [Fact]
        public void APiggyBankPaysOutAndAGlassShivBreaksAfterAFight()
        {
            ItemData pig = Item("Piggy Bank");
            ItemData shiv = Item("Glass Shiv");
            SetParty(1000, Hero("champ", Fighter()), Hero("archer", Fighter()));
            HeroDataRework champ = PartyData.Instance.GetHeroInPosition(0), archer = PartyData.Instance.GetHeroInPosition(1);
            Equip(champ, pig);
            ItemData archerShiv = Equip(archer, shiv);
            Engine.RunFrames(2);
            // Gold is read after equipping, so the later check measures only what the fight adds:
            // 7 + 2.
            int gold = ShopData.Instance.Gold;

            WinAFight();

            Assert.Equal(gold + 7 + 2, ShopData.Instance.Gold);
            // The piggy bank is used up, leaving the champ's slot empty. The shiv stays the same
            // object, renamed BrokenShiv with cost 0.
            Assert.Null(champ.GetItems()[0]);
            Assert.Same(archerShiv, archer.GetItems()[0]);
            Assert.Equal(("BrokenShiv", 0), (archerShiv.Name, archerShiv.Cost));
            Assert.Equal(1, archer.GetComponent<AttributeController>().GetAttribute("ad").Value);

            // Saving and reloading the party checks that the broken shiv is stored, not only held
            // in memory.
            WickedSaveManager.Instance.SaveAll();
            PartyData.Instance.SlotLoad();
            Engine.RunFrames(2);
            Assert.Equal("BrokenShiv", PartyData.Instance.GetHeroInPosition(1).GetItems()[0].Name);
            Assert.Empty(Exceptions);
        }

        // Job 30 with the boot's own hero and stage: the Wormhole on a hero's hit sends the creep it hits to the exit, which
        // swallows it for half a second and drops it beside itself.
        [Fact]
        public void AHeroWithTheWormholeSendsTheCreepItHitsToTheExit()
        {
            EnterZone();
            SetParty(1000, Game.Assets.DefaultHeroes[0]);
            Equip(PartyData.Instance.GetHeroInPosition(0), Item("Wormhole"));

            StartFight(CombatDifficulties.Normal1);
            ChompEffect exit = null;
            EntityController creep = null;
            // The condition assigns both locals while it polls. Unity's object-to-bool conversion
            // keeps it false until a ChompEffect exists and its private chompedEntity field holds
            // the swallowed unit.
            Assert.True(Engine.RunUntil(() => (exit = Object.FindFirstObjectByType<ChompEffect>()) && (creep = (EntityController)Inspector.Get(exit, "chompedEntity")), 1800));
            Vector3 at = exit.transform.position;
            Assert.True(creep.IsOfTag("nana") && creep.GetComponent<BuffController>().TryGetBuff("Hide", out _));
            // Once the exit is gone, within 60 frames, the creep must lie within 2.1 units of
            // where the exit stood.
            Assert.True(Engine.RunUntil(() => !exit, 60));
            Assert.InRange(Vector2.Distance(creep.transform.position, at), 0f, 2.1f);
            Assert.Empty(Exceptions);
        }

        // Orbs and a wormhole do their work; the two rusher heroes' units get their synergy's bonus (job 32).
        [Fact]
        public void OrbsCircleTheirHeroAndAWormholeThrowsItsTargetOut()
        {
            ItemData orbs = Item("Orbs");
            ItemData wormhole = Item("Wormhole");
            Health mage = Unit("Mage", 50, "hero");
            SmartShooter(mage, SmartArrow(1), recovery: 1f);
            SetParty(1000, Hero("wizard", Fighter(0)), Hero("ranger", mage));
            HeroDataRework wizard = PartyData.Instance.GetHeroInPosition(0);
            wizard.Level = 2;
            Equip(wizard, orbs);
            // Two Orbs are equipped, yet the fight must show a single ItemOrbs.
            Equip(wizard, orbs);
            Equip(PartyData.Instance.GetHeroInPosition(1), wormhole);
            Enemy(Goblin(1000, 0), "goblin");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();

            StartFight(CombatDifficulties.Normal1);
            // Waits up to 600 frames for a unit from Units(2) to carry a Disarm buff, then expects
            // an active Wormhole Exit in the scene.
            Assert.True(Engine.RunUntil(() => Units(2).Any(x => x.GetComponent<BuffController>().TryGetBuff("Disarm", out _)), 600));
            Assert.Contains(Object.FindObjectsOfType<Transform>(), x => x.name == "Wormhole Exit(Clone)" && x.gameObject.activeSelf);

            EntityController unit = Units(Teams.Party).First(x => x.GetComponent<HeroDataRef>()?.HeroData == wizard);
            Assert.Contains(unit.GetComponentsInChildren<AttributeController>(true), x => x.name == "rusher bonus(Clone)");
            // The wizard's unit must carry the rusher bonus child and an arcaneRune of 6, matched
            // by six rune spawners in the scene.
            Assert.Equal(6, unit.GetComponent<AttributeController>().GetAttribute("arcaneRune").Value);
            Assert.Equal(6, Object.FindObjectsOfType<ArcaneRuneProjectileSpawner>().Length);
            Assert.Single(Object.FindObjectsOfType<ItemOrbs>());
            Assert.Empty(Exceptions);
        }
    }
}
