/*
 * Checks buff rules on units in a test arena. It covers arrow-applied poison; stacking and expiry
 * of damage-over-time, stat, root and counter buffs; team-based debuff cleansing and immunity; and
 * skills cast on death or across a health threshold. Most tests push buffs straight into a
 * BuffController and step the engine by seconds to check timings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class BuffTests : CombatTest
    {
        /// <summary>
        /// The damage is flat, since damageScale is zero, and ticks once a second for the given
        /// duration under the Poison id; new applications stack by default.
        /// </summary>
        private static DoTEffect Poison(DoTEffect effect, float damage, float duration, bool stackable = true) =>
            effect.Set("damage", damage).Set("damageScale", 0f).Set("duration", duration).Set("tickDelay", 1f)
                .Set("stackable", stackable).Set("buffIdNew", "Poison");

        [Fact]
        public void OnHitPoisonLandsStacksWithEachHitAndWearsOff()
        {
            Arena();
            Health poisoner = Unit("Poisoner", 50, "hero");
            SmartShooter(poisoner, SmartArrow(1), recovery: 1.5f);
            Poison(OnHit<DoTEffect>(poisoner), 2, 3);
            Health target = Spawn(Unit("Target", 1000), new Vector2(3, 0), 2);
            Spawn(poisoner, Vector2.zero, 1);
            var buffs = target.GetComponent<BuffController>();
            var ticks = new List<float>();
            // Changes of 1 or less are ignored, so the list holds only the ticks of 2 or more.
            target.OnChangedEvent += damage => { if (damage > 1) ticks.Add(damage); };

            Assert.True(Engine.RunUntil(() => ticks.Count == 1, 300));
            Assert.True(buffs.TryGetBuff("Poison", out BuffBase poison));
            Assert.IsType<DoTBuff>(poison);
            Assert.True(Engine.RunUntil(() => ticks.Count == 3, 300));
            // The second arrow landed between the first two ticks: the poison doubled.
            Assert.Equal(new[] { 2f, 4f, 4f }, ticks);
            // The target is moved to x = 8 and expects no further arrows; after 5 seconds the
            // poison has ended, and health stays level for 2 more.
            target.transform.position = new Vector3(8, 0);
            Engine.RunSeconds(5);
            Assert.False(buffs.TryGetBuff("Poison", out _));
            float left = target.GetCurrent();
            Engine.RunSeconds(2);
            Assert.Equal(left, target.GetCurrent());
            Assert.Empty(Exceptions);
        }
    
        [Fact]
        public void BuffsStackByTheirRulesAndExpireOnTime()
        {
            Arena();
            Health unit = Spawn(Unit("Target", 1000), Vector2.zero, 2);
            var boss = Spawn(Unit("Boss", 1000, "boss"), new Vector2(2, 0), 2).GetComponent<EntityController>();
            EntityController enemy = Spawn(Unit("Caster", 10), new Vector2(-2, 0), 1).GetComponent<EntityController>();
            Engine.Step();
            var buffs = unit.GetComponent<BuffController>();
            var stats = unit.GetComponent<AttributeController>();
            var moves = unit.GetComponent<MovementController>();

            // A DoT that does not stack keeps the stronger poison.
            buffs.ReceiveBuff(new DoTBuff(3, null, "Burn", 1, 5, false, enemy), enemy);
            buffs.ReceiveBuff(new DoTBuff(2, null, "Burn", 1, 5, false, enemy), enemy);
            buffs.TryGetBuff("Burn", out BuffBase burn);
            Assert.Equal(3f, ((DoTBuff)burn).Damage);
            buffs.ReceiveBuff(new DoTBuff(5, null, "Burn", 1, 5, false, enemy), enemy);
            Assert.Equal(5f, ((DoTBuff)burn).Damage);

            // A stat buff holds its value while it lasts; a second one replaces the value and pushes the end.
            buffs.ReceiveBuff(new GenericAttributeBuff { Id = "Guard", AttributeKey = "armor", AttributeValue = new AttributeValue(5), Duration = 1 }, enemy);
            Engine.RunSeconds(0.5f);
            buffs.ReceiveBuff(new GenericAttributeBuff { Id = "Guard", AttributeKey = "armor", AttributeValue = new AttributeValue(8), Duration = 1 }, enemy);
            Assert.Equal(8f, stats.GetAttribute("armor").Value);
            Engine.RunSeconds(0.8f);
            Assert.True(buffs.TryGetBuff("Guard", out _));
            Engine.RunSeconds(0.3f);
            Assert.False(buffs.TryGetBuff("Guard", out _));
            Assert.Equal(0f, stats.GetAttribute("armor").Value);

            // A root locks movement until it ends; bosses are held a third as long.
            var root = Part<RootEffect>(unit).Set("durationBaseNew", 1.5f).Set("overrideBuffID", "");
            root.LoadAttributes(enemy.GetComponent<AttributeController>());
            root.Activate(unit.GetComponent<EntityController>(), enemy);
            root.Activate(boss, enemy);
            Assert.False(moves.CanMove());
            Engine.RunSeconds(0.6f);
            Assert.True(boss.GetComponent<MovementController>().CanMove());
            Assert.False(moves.CanMove());
            Engine.RunSeconds(1f);
            Assert.True(moves.CanMove());

            // A counter adds up to its cap and leaves at zero.
            var counter = new GenericCounterBuff(2, "Stacks", null) { maxCounter = 5 };
            buffs.ReceiveBuff(counter, enemy);
            // 2 + 4 = 6, capped at 5 by the first counter's maxCounter; the second counter adds to
            // the first rather than being stored separately.
            buffs.ReceiveBuff(new GenericCounterBuff(4, "Stacks", null), enemy);
            Assert.Equal(5, counter.counter);
            counter.SetValue(0);
            Assert.False(buffs.TryGetBuff("Stacks", out _));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void DebuffsFromTheOtherTeamCanBeBlockedOrCleansed()
        {
            Arena();
            Health unit = Spawn(Unit("Hero", 100), Vector2.zero, 1);
            EntityController ally = Spawn(Unit("Ally", 100), new Vector2(1, 0), 1).GetComponent<EntityController>();
            EntityController enemy = Spawn(Unit("Enemy", 100), new Vector2(2, 0), 2).GetComponent<EntityController>();
            Engine.Step();
            var buffs = unit.GetComponent<BuffController>();
            var warned = new List<string>();
            // This event fires for each enemy debuff before it is applied, even when it is then
            // blocked: both poisons are recorded, and the ally's buffs are not.
            buffs.OnBeforeDebuffReceive += b => warned.Add(b.Id);

            buffs.ReceiveBuff(new DoTBuff(1, null, "Poison", 1, 10, true, enemy), enemy);
            buffs.ReceiveBuff(new GenericAttributeBuff { Id = "Blessing", AttributeKey = "dmg", AttributeValue = new AttributeValue(2) }, ally);
            Assert.True(buffs.HasDebuff());
            // Cleanse removes only the enemy's poison; the ally's Blessing stays.
            buffs.Cleanse();
            Assert.False(buffs.TryGetBuff("Poison", out _));
            Assert.True(buffs.TryGetBuff("Blessing", out _));
            Assert.False(buffs.HasDebuff());

            // With a source listed in DebuffImmunitySources, the enemy's poison is blocked while
            // the ally's Haste still lands.
            buffs.DebuffImmunitySources.Add("Shield");
            buffs.ReceiveBuff(new DoTBuff(1, null, "Poison", 1, 10, true, enemy), enemy);
            buffs.ReceiveBuff(new GenericAttributeBuff { Id = "Haste", AttributeKey = "cdr", AttributeValue = new AttributeValue(0, 20) }, ally);
            Assert.False(buffs.TryGetBuff("Poison", out _));
            Assert.True(buffs.TryGetBuff("Haste", out _));
            Assert.Equal(new[] { "Poison", "Poison" }, warned);
        }
    
        [Fact]
        public void CastTriggersFireTheirSkillOnDeathAndAcrossAHealthThreshold()
        {
            Arena();
            // This local helper makes a manual skill with range 3 whose single effect deals the
            // given damage, with no scaling, to the closest target.
            TargetClosestLegoSkill Blast(Health unit, float damage)
            {
                var skill = Part<TargetClosestLegoSkill>(unit).Set("range", 3f).Set("autoCast", false);
                return skill.Set("effects", new List<EffectBase> { skill.gameObject.AddComponent<DamageManualEffect>().Set("mutableBaseDamage", damage).Set("scales", new List<string>()) });
            }
            Health bomber = Unit("Bomber", 10);
            Part<CastOnDeath>(bomber).Set("nextSkill", Blast(bomber, 7));
            Health brute = Unit("Brute", 10);
            Part<CastOnHealthChange>(brute).Set("castOnAbove", Blast(brute, 1)).Set("castOnBelowEqual", Blast(brute, 4));
            Health hero = Spawn(Unit("Hero", 100), Vector2.zero, 1);
            bomber = Spawn(bomber, new Vector2(1, 0), 2);
            brute = Spawn(brute, new Vector2(-1, 0), 2);
            Engine.Step();
            var taken = new List<float>();
            hero.OnChangedEvent += damage => taken.Add(damage);

            // The brute has 10 health. 4 damage leaves 6, which fires the above-threshold blast of
            // 1; one more leaves 5, which fires the below-or-equal blast of 4. Then 20 damage
            // kills the bomber, whose death blast deals 7.
            brute.TakeDamage(new DamagePayload(4));
            brute.TakeDamage(new DamagePayload(1));
            bomber.TakeDamage(new DamagePayload(20));
            Assert.Equal(new[] { 1f, 4f, 7f }, taken);
        }
    }
}
