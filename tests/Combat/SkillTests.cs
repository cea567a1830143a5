/*
 * Checks how skills pick targets and when they fire, by measuring damage events and activation
 * times as the engine steps. Arena tests build bare scenes: Part adds a skill component to a unit,
 * and Set writes its fields by name. The "cdr" attribute with AttributeValue(0, 100) halves
 * cooldowns and recoveries, and the timing windows allow a few hundredths of a second for frame
 * stepping. Targeting queries take the asking team and return the other team's units, unless the
 * own-team flag is passed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class SkillTests : CombatTest
    {
        [Fact]
        public void EnemiesCloseInWhileAHeroShootsThemOnCooldown()
        {
            Enemy(Goblin(20), "goblin");
            // The goblin starts in the right column of the top row, beyond the archer's 6-unit
            // range, as the start > 6 assertion confirms.
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/-/a\n-/-/-\n-/-/-") });
            EnterZone();
            Health archer = Unit("Archer", 30, "hero");
            // The archer hits for 3 with a 1 s cooldown and a 6-unit range; the hit list below
            // confirms the 3.
            BootAssets.Shooter(archer, 3, cooldown: 1f, range: 6f);
            SetParty(1000, Hero("archer", archer));
            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => Units(2).Count == 1, 600));
            Health goblin = Units(2)[0].GetComponent<Health>();
            // Units(1) is the party, and the archer is its only member without a KingController.
            Transform shooter = Units(1).Find(u => !u.GetComponent<KingController>()).transform;
            var hits = new List<float>();
            var shots = new List<float>();
            goblin.OnChangedEvent += damage => hits.Add(damage);
            shooter.GetComponentInChildren<ProjectileSkill>().OnSkillActivated += () => shots.Add(Time.time);
            float start = Vector3.Distance(goblin.transform.position, shooter.position);

            // The first projectile shows the archer has fired. At that moment the goblin must be
            // within 6, and since it started farther away, it must have closed in.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<DummyProjectile>().Length > 0, 600));
            Assert.InRange(Vector3.Distance(goblin.transform.position, shooter.position), 0f, 6f);
            Assert.True(start > 6f);
            Assert.True(Engine.RunUntil(() => goblin.IsDead, 1200));

            // 20 health at 3 a hit: seven arrows, shot a cooldown apart.
            Assert.Equal(Enumerable.Repeat(3f, 7), hits);
            // Zip pairs each shot time with the next. Every gap must fall within 0.99 to 1.05 s of
            // the 1 s cooldown.
            Assert.All(shots.Zip(shots.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 0.99f, 1.05f));
            Assert.Empty(Exceptions);
        }
    
        [Fact]
        public void TargetingGoesByTeamAndLeavesOutHiddenDataAndUnseenUnits()
        {
            Arena();
            Health dummy = Unit("Dummy", 100);
            // Place spawns a copy of the dummy at x on the given team and returns its
            // EntityController.
            EntityController Place(float x, int team) => Spawn(dummy, new Vector2(x, 0), team).GetComponent<EntityController>();
            // The team 1 units are at x 0 and 1. The team 2 units are at x 2, 4, 12, and 1.5
            // (hidden).
            EntityController me = Place(0, 1), ally = Place(1, 1), enemy = Place(2, 2), far = Place(4, 2), unseen = Place(12, 2), hidden = Place(1.5f, 2);
            // Marked HiddenUnit, it is left out even though at 1.5 it is closer than the enemy at
            // 2.
            hidden.Type = EntityType.HiddenUnit;
            EntityController totem = Place(0.5f, 1);
            // Typed Skill, the totem is skipped by the unit queries and returned only by
            // GetAllSkillsInRadius.
            totem.Type = EntityType.Skill;
            Hero("champ", dummy);
            Object.Instantiate(Game.Assets.Heroes.First(h => h.ID == "champ"), new Vector3(0.2f, 0), Quaternion.identity);
            Engine.Step();

            // Asked for team 1 from the origin with radius 3, the hidden unit at 1.5 is skipped,
            // so the enemy at 2 is returned.
            Assert.True(TargetSelectionHelper.GetClosestUnitInRadius(Vector3.zero, 3, out EntityController closest, me.Team));
            Assert.Same(enemy, closest);
            // Asked for team 2 from x 3: me is 3 away and ally is 2 away, while the totem at 0.5
            // is a skill. Ally wins.
            Assert.True(TargetSelectionHelper.GetClosestUnitInRadius(new Vector3(3, 0), 5, out closest, 2));
            Assert.Same(ally, closest);
            // With radius 1.9, the enemy at 2 is out of reach and the hidden unit does not count,
            // so nothing is found.
            Assert.False(TargetSelectionHelper.GetClosestUnitInRadius(Vector3.zero, 1.9f, out _, me.Team));
            // Radius 20 reaches the unit at 12, yet only enemy and far come back. Line of sight is
            // the only difference from the ignoreLOS call below.
            TargetSelectionHelper.GetAllUnitsInRadius(Vector3.zero, 20, out List<EntityController> seen, me.Team);
            Assert.Equal(new[] { enemy, far }, seen.OrderBy(u => u.transform.position.x));
            TargetSelectionHelper.GetAllUnitsInRadius(Vector3.zero, 20, out List<EntityController> all, me.Team, ignoreLOS: true);
            Assert.Contains(unseen, all);
            // The extra true returns the asking team's own units, me and ally, without the totem.
            TargetSelectionHelper.GetAllUnitsInRadius(Vector3.zero, 20, out List<EntityController> friends, me.Team, true);
            Assert.Equal(new[] { me, ally }, friends.OrderBy(u => u.transform.position.x));
            Assert.True(TargetSelectionHelper.GetAllSkillsInRadius(Vector3.zero, 20, out List<EntityController> skills, me.Team));
            Assert.Equal(new[] { totem }, skills);
        }

        [Fact]
        public void SkillsAreTriedByPriorityAndTheLoopWaitsTheCooldownOfTheOneThatFired()
        {
            Arena();
            Health caster = Unit("Caster", 100);
            // The strike reaches 1 unit and has a 2 s recovery, so at the target's distance of 3
            // only the 5-unit melee can hit.
            var strike = Part<TargetClosestLegoSkill>(caster).Set("range", 1f).Set("recovery", new AttributeValue(2f));
            // An empty scales list keeps each strike at its base 5 damage.
            strike.Set("effects", new List<EffectBase> { strike.gameObject.AddComponent<DamageManualEffect>().Set("mutableBaseDamage", 5f).Set("scales", new List<string>()) });
            strike.Priority = 2;
            BootAssets.Melee(caster, 1, cooldown: 0.5f, range: 5f).Priority = 1;
            caster.gameObject.GetComponent<AttributeController>().Set("startingKeyValues", new List<AttKeyValue> { new AttKeyValue("cdr", new AttributeValue(0, 100)) });
            Health target = Spawn(Unit("Target", 1000), new Vector2(3, 0), 2);
            Spawn(caster, Vector2.zero, 1);
            var hits = new List<(float time, float damage)>();
            target.OnChangedEvent += damage => hits.Add((Time.time, damage));

            Engine.RunSeconds(1f);
            // Out of the strike's reach the melee swings, every 0.5 s halved by haste 100.
            Assert.True(hits.Count >= 3);
            Assert.All(hits, h => Assert.Equal(1f, h.damage));
            // With cdr 100, the 0.5 s melee cooldown gives about 0.25 s between the second and
            // third hits.
            Assert.InRange(hits[2].time - hits[1].time, 0.24f, 0.27f);
            target.transform.position = new Vector3(0.5f, 0);
            hits.Clear();
            Engine.RunSeconds(1.5f);
            // Only 5s arrive once the target is within 1: the priority-2 strike is tried before
            // the priority-1 melee, and the loop waits out the strike's recovery instead of
            // swinging.
            Assert.Equal(new[] { 5f, 5f }, hits.Select(h => h.damage));
            // The 2 s recovery, halved, puts the two strikes about 1 s apart.
            Assert.InRange(hits[1].time - hits[0].time, 0.99f, 1.05f);
        }

        [Fact]
        public void CooldownSkillHoldsItsFirstUseAndFiresOnlyOffCooldown()
        {
            Arena();
            Health caster = Unit("Caster", 100);
            // With autoCast false, the strike fires only when the cooldown gate passes control to
            // it as nextSkill.
            var strike = Part<TargetClosestLegoSkill>(caster).Set("range", 3f).Set("recovery", new AttributeValue(0.1f)).Set("autoCast", false);
            strike.Set("effects", new List<EffectBase> { strike.gameObject.AddComponent<DamageManualEffect>().Set("mutableBaseDamage", 5f).Set("scales", new List<string>()) });
            // The gate has a 1 s coolup before it first opens and a 2 s cooldown after each
            // firing.
            Part<CooldownLegoSkill>(caster).Set("cooldown", 2f).Set("coolup", 1f).Set("nextSkill", strike);
            caster.gameObject.GetComponent<AttributeController>().Set("startingKeyValues", new List<AttKeyValue> { new AttKeyValue("cdr", new AttributeValue(0, 100)) });
            Health unit = Spawn(caster, Vector2.zero, 1);
            var gate = unit.GetComponentInChildren<CooldownLegoSkill>();
            int resets = 0;
            gate.OnCooldownReset += () => resets++;
            var hits = new List<float>();
            // At x 5, the target is outside the strike's 3-unit range.
            Health target = Spawn(Unit("Target", 1000), new Vector2(5, 0), 2);
            target.OnChangedEvent += damage => hits.Add(Time.time);

            Engine.RunSeconds(1.5f);
            // The coolup is spent with no target in reach: the gate stays open without firing.
            Assert.Empty(hits);
            Assert.True(gate.OffCooldown);
            Assert.Equal(1, resets);
            target.transform.position = new Vector3(2, 0);
            // Within range at x 2, 2.5 s allows hits at about 0, 1 and 2 s, so three hits.
            Engine.RunSeconds(2.5f);
            // The 2 s cooldown is halved by haste 100: hits at once, then each second.
            Assert.Equal(3, hits.Count);
            Assert.InRange(hits[2] - hits[1], 0.99f, 1.05f);
        }
    }
}
