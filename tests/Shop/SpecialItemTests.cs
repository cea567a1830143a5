using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    /// <summary>
    /// Items whose effect plays in a fight, on the combat fixture's fight.
    /// </summary>
    public class SpecialItemTests : Tests.Combat.CombatTest
    {
        /// <summary>
        /// An item prefab of ItemManager's list with its skill as an inactive child, as the item prefabs hold them.
        /// </summary>
        private ItemData Item(string name, int cost, params (string key, float flat)[] stats)
        {
            var go = Child(Prefabs, name);
            var item = go.AddComponent<ItemData>();
            item.Name = name;
            item.Cost = cost;
            item.itemEffects = stats.Select(s => new ItemAux { Attribute = new AttKeyValue(s.key, new AttributeValue(s.flat, 0)) }).ToList();
            item.Skill = Child(go.transform, "Skill");
            item.Skill.SetActive(false);
            item.Skill.AddComponent<ItemMeta>();
            item.ID = ItemManager.Instance.itemList.Count.ToString();
            ItemManager.Instance.itemList.Add(item);
            return item;
        }

        private static ItemData Equip(HeroDataRework hero, ItemData prefab)
        {
            ItemData item = Object.Instantiate(prefab, BagData.Instance.ItemHolder);
            hero.AddItem(item);
            return item;
        }

        private void WinAFight()
        {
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
            ItemData pig = Item("Piggy", 4);
            pig.Skill.AddComponent<ItemMetaPigbank>();
            ItemData shiv = Item("GlassShiv", 6, ("ad", 20));
            var shivAttributes = shiv.gameObject.AddComponent<AttributeController>();
            var breaker = shiv.Skill.AddComponent<ItemMetaTransformEndCombat>().Set("itemAtt", shivAttributes).Set("itemData", shiv)
                .Set("newStats", new List<ItemAux> { new ItemAux { Attribute = new AttKeyValue("ad", new AttributeValue(1, 0)) } }).Set("effect", Part<FXEffect>(shiv));
            shiv.gameObject.AddComponent<GlassShivSaveCheck>().Set("itemAtt", shivAttributes).Set("glassShiv", breaker);
            SetParty(1000, Hero("champ", Fighter()), Hero("archer", Fighter()));
            HeroDataRework champ = PartyData.Instance.GetHeroInPosition(0), archer = PartyData.Instance.GetHeroInPosition(1);
            Equip(champ, pig);
            ItemData archerShiv = Equip(archer, shiv);
            Engine.RunFrames(2);
            int gold = ShopData.Instance.Gold;

            WinAFight();

            Assert.Equal(gold + 7 + 2, ShopData.Instance.Gold);
            Assert.Null(champ.GetItems()[0]);
            Assert.Same(archerShiv, archer.GetItems()[0]);
            Assert.Equal(("BrokenShiv", 0), (archerShiv.Name, archerShiv.Cost));
            Assert.Equal(1, archer.GetComponent<AttributeController>().GetAttribute("ad").Value);

            WickedSaveManager.Instance.SaveAll();
            PartyData.Instance.SlotLoad();
            Engine.RunFrames(2);
            Assert.Equal("BrokenShiv", PartyData.Instance.GetHeroInPosition(1).GetItems()[0].Name);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void OrbsCircleTheirHeroAndAWormholeThrowsItsTargetOut()
        {
            var spawner = Child(Prefabs, "Rune");
            var orb = SmartArrow(5);
            orb.gameObject.AddComponent<SmartAutoLaucher>();
            spawner.AddComponent<ArcaneRuneProjectileSpawner>().Set("orbProjectile", orb.GetComponent<SmartAutoLaucher>());
            ItemData orbs = Item("Orbs", 5);
            orbs.Skill.AddComponent<ItemOrbs>().Set("arcaneSpawnerPrefab", spawner.GetComponent<ArcaneRuneProjectileSpawner>()).Set("positionsPivot", orbs.Skill.transform);
            ItemData wormhole = Item("Wormhole", 5);
            var exit = Child(Prefabs, "Exit");
            var effect = wormhole.Skill.AddComponent<ItemWormHole>().Set("exitPointReference", exit);
            wormhole.Skill.AddComponent<OnHitRegisterer>().Set("effectList", new List<EffectBase> { effect });
            Health mage = Unit("Mage", 50, "hero");
            SmartShooter(mage, SmartArrow(1), recovery: 1f);
            SetParty(1000, Hero("wizard", Fighter(0)), Hero("ranger", mage));
            HeroDataRework wizard = PartyData.Instance.GetHeroInPosition(0);
            wizard.Level = 2;
            Equip(wizard, orbs);
            Equip(wizard, orbs);
            Equip(PartyData.Instance.GetHeroInPosition(1), wormhole);
            Enemy(Goblin(1000, 0), "goblin");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();

            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => Units(2).Any(x => x.GetComponent<BuffController>().TryGetBuff("Disarm", out _)), 600));
            Assert.Contains(Object.FindObjectsOfType<Transform>(), x => x.name == "Exit(Clone)" && x.gameObject.activeSelf);

            EntityController unit = Units(Teams.Party).First(x => x.GetComponent<HeroDataRef>()?.HeroData == wizard);
            Assert.Equal(6, unit.GetComponent<AttributeController>().GetAttribute("arcaneRune").Value);
            Assert.Equal(6, Object.FindObjectsOfType<ArcaneRuneProjectileSpawner>().Length);
            Assert.Single(Object.FindObjectsOfType<ItemOrbs>());
            Assert.Empty(Exceptions);
        }
    }
}
