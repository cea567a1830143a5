using System.Collections.Generic;
using System.Linq;
using FM.FloatingText;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class DamageTests : CombatTest
    {
        public override void Dispose()
        {
            GlobalOptions.DamageNumbers = false;
            base.Dispose();
        }

        [Fact]
        public void PartyStatsArmorAndTheKingsGuardShapeTheDamageAndHealingOfAFight()
        {
            GlobalOptions.DamageNumbers = true;
            Enemy(Goblin(1000, 4), "goblin");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            Health cleric = Unit("Cleric", 30, "hero");
            Part<HealSkill>(cleric).Set("cooldown", 1f).Set("cooldownReductionPerLevel", 0f).Set("healAmount", 3f).Set("range", 8f);
            SetParty(40, Hero("cleric", cleric));
            // Party items, bought in the shop, give every hero their stats.
            ItemManager.Instance.RegisterPartyAttributeItem("armor", new AttributeValue(5));
            ItemManager.Instance.RegisterPartyAttributeItem("hp", new AttributeValue(20));
            // The cleric keeps back, out of the goblin's way.
            OnSceneBuilt = scene => scene.Formation.Formation[0].localPosition = new Vector3(-6, 0);
            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => KingController.Instance, 60));
            Health kingUnit = KingController.Instance.GetComponent<Health>();
            var changes = new List<float>();
            kingUnit.OnChangedEvent += change => changes.Add(change);

            Assert.True(Engine.RunUntil(() => changes.Count(c => c < 0) >= 2, 1200));
            Assert.Equal(60f, kingUnit.GetMax());
            // A hit of 4 is halved by armor 5, then cut by a quarter for the one hero alive; heals come back in full.
            Assert.Equal(new[] { 1.5f }, changes.Where(c => c > 0).Distinct());
            Assert.Equal(new[] { -3f }, changes.Where(c => c < 0).Distinct());
            Assert.Contains(FMFloatingTextSpawner.Instance.ActiveTexts, t => t.Text == "3" && t.Color == Color.green);
            Assert.Contains(FMFloatingTextSpawner.Instance.ActiveTexts, t => t.Text == "1" && t.Color == Color.white);
            // The results count each hit as it came, before armor, on the king's slot; the heals on the cleric's.
            Assert.Equal(4f * changes.Count(c => c > 0), ProgressManager.Instance.partyData[4].damageTaken);
            Assert.Equal(3f * changes.Count(c => c < 0), ProgressManager.Instance.partyData[0].totalHeal);
            Assert.Empty(Exceptions);
        }
    
        private Health Dummy(float hp, string key = null, float value = 0, params string[] tags)
        {
            Health prefab = Unit("Dummy", hp, tags);
            if (key != null)
            {
                prefab.GetComponent<AttributeController>().Set("startingKeyValues", new List<AttKeyValue> { new AttKeyValue(key, new AttributeValue(value)) });
            }
            return Spawn(prefab, Vector2.zero, 2);
        }

        [Fact]
        public void ArmorHealingAndPercentHitsFollowTheirRules()
        {
            Arena();
            Health armored = Dummy(100, "armor", 5), frail = Dummy(100, "armor", -5), healer = Dummy(100, "heal", 2);
            Health cursed = Dummy(100, "healReduction", -2), untouchable = Dummy(100, null, 0, "noheal");
            Engine.Step();
            EntityController source = frail.GetComponent<EntityController>();

            Assert.Equal(5f, armored.TakeDamage(new DamagePayload(10)).Value);
            Assert.Equal(15f, frail.TakeDamage(new DamagePayload(10)).Value);
            Assert.Equal(1f, armored.TakeDamage(new DamagePayload(0.5f)).Value);
            armored.TakeDamage(new DamagePayload(-3));
            Assert.Equal(94f, armored.GetCurrent());
            armored.TakeDamage(new DamagePayload(1000) { IsLethal = false });
            Assert.Equal(1f, armored.GetCurrent());
            Assert.False(armored.IsDead);
            // Also when it takes exactly what is left: 2, halved by 5 armor.
            armored.TakeDamage(new DamagePayload(2) { IsLethal = false });
            Assert.Equal((1f, false), (armored.GetCurrent(), armored.IsDead));

            // The heal power of the healed unit adds to heals that come from no one; a heal never passes the max.
            healer.TakeDamage(new DamagePayload(20));
            healer.TakeHeal(new DamagePayload(5));
            Assert.Equal(87f, healer.GetCurrent());
            healer.TakeHeal(new DamagePayload(5, source));
            Assert.Equal(92f, healer.GetCurrent());
            healer.TakeHeal(new DamagePayload(50, source));
            Assert.Equal(100f, healer.GetCurrent());
            cursed.TakeDamage(new DamagePayload(20));
            cursed.TakeHeal(new DamagePayload(5, source));
            Assert.Equal(83f, cursed.GetCurrent());
            untouchable.TakeDamage(new DamagePayload(20));
            untouchable.TakeHeal(new DamagePayload(5));
            Assert.Equal(80f, untouchable.GetCurrent());

            // Percent hits take a share of the max, or of what is left with the "current" tag; any loss is at least 1.
            untouchable.RemovePercentage(new DamagePayload(0.5f));
            Assert.Equal(30f, untouchable.GetCurrent(), 3);
            untouchable.RemovePercentage(new DamagePayload(0.5f) { Tags = new List<string> { "current" } });
            Assert.Equal(15f, untouchable.GetCurrent(), 3);
            untouchable.RemovePercentage(new DamagePayload(0.001f));
            Assert.Equal(14f, untouchable.GetCurrent(), 3);
            untouchable.AddPercentage(new DamagePayload(2f));
            Assert.Equal(100f, untouchable.GetCurrent(), 3);
            untouchable.RemovePercentage(new DamagePayload(1f));
            Assert.True(untouchable.IsDead);
        }

        [Fact]
        public void StatsAddUpRescaleHealthAndFollowTheirOwner()
        {
            Arena();
            Health unit = Dummy(20);
            Health boss = Dummy(20, "cdr", 0, "boss");
            Engine.Step();
            var stats = unit.GetComponent<AttributeController>();

            stats.AddAttributeValue("dmg", new AttributeValue(10, 50));
            stats.AddAttributeValue("dmg", new AttributeValue(0.333f));
            Assert.Equal(10.33f, stats.GetAttribute("dmg").Flat);
            Assert.Equal(15.495f, stats.GetAttribute("dmg").Value, 3);

            // Max health follows the "hp" stat and keeps the share of health left; it never falls under 5.
            unit.TakeDamage(new DamagePayload(10));
            stats.AddAttributeValue("hp", new AttributeValue(10));
            Assert.Equal((30f, 15f), (unit.GetMax(), unit.GetCurrent()));
            stats.AddAttributeValue("hp", new AttributeValue(-40));
            Assert.Equal((5f, 2.5f), (unit.GetMax(), unit.GetCurrent()));

            // Haste shortens cooldowns, slows lengthen them, and bosses feel a third of a slow.
            stats.AddAttributeValue("cdr", new AttributeValue(0, 50));
            Assert.Equal(2f, stats.CalculateCooldown(3f), 3);
            stats.AddAttributeValue("cdr", new AttributeValue(0, -110));
            Assert.Equal(3.2f, stats.CalculateCooldown(2f), 3);
            boss.GetComponent<AttributeController>().AddAttributeValue("cdr", new AttributeValue(0, -60));
            Assert.Equal(2.4f, boss.GetComponent<AttributeController>().CalculateCooldown(2f), 3);

            // A summon reads its owner's stats; a snapshot keeps a copy of them once the owner is gone.
            var summon = new GameObject("Summon").AddComponent<AttributeController>();
            summon.SetNewOwner(stats);
            Assert.Equal(stats.GetAttribute("dmg").Value, summon.GetAttribute("dmg").Value);
            var snapshotPrefab = Child(Prefabs, "Snapshot");
            snapshotPrefab.AddComponent<AttributeController>().Set("isSnapshot", true).ownerAttributeController = stats;
            var snapshot = Object.Instantiate(snapshotPrefab).GetComponent<AttributeController>();
            Object.Destroy(unit.gameObject);
            Engine.Step();
            Assert.Equal(15.495f, snapshot.GetAttribute("dmg").Value, 3);
            Assert.Null(snapshot.ownerAttributeController);
        }
    }
}
