/*
 * Builds single hero units by hand, adding skill and effect components whose private fields are
 * filled through Set, then fields or spawns them, steps the engine and checks health changes,
 * stats, buffs and sprites. CastingBar, OnSpawn and Stats are shared helpers that run on the unit
 * before it is spawned or fielded, so every spawned copy carries their setup. Damage is traced by
 * subscribing to OnChangedEvent and collecting each change in a list. Every test ends by asserting
 * that the engine recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Combat
{
    public class HeroMechanicsTests : CombatTest
    {
        private static void CastingBar(Health unit)
        {
            // Each call makes new "Bar" and "Fill" children under the unit and hands them to a
            // fresh CastingBar as its group and fill image.
            unit.gameObject.AddComponent<CastingBar>().Set("barGroup", Child(unit.transform, "Bar").AddComponent<CanvasGroup>())
                .Set("hpBar", Child(unit.transform, "Fill").AddComponent<Image>());
        }

        /// <summary>
        /// A skill that casts its effects on its own unit as soon as the unit is out.
        /// </summary>
        private static void OnSpawn(Health unit, params EffectBase[] effects)
        {
            // With autoCast off, this skill does not fire by itself; it is cast only through the
            // CastOnEnableLego added below, whose next skill is this same skill.
            var self = Part<SelfTargetSkill>(unit, "OnSpawn").Set("autoCast", false).Set("effects", effects.ToList());
            foreach (EffectBase effect in effects)
            {
                // Moves each effect under the skill's own object, so the effects sit in the same
                // hierarchy as the skill that lists them.
                effect.transform.SetParent(self.transform);
            }
            self.gameObject.AddComponent<CastOnEnableLego>().Set("nextSkill", self);
        }

        [Fact]
        public void TheLichDrainsEnemiesIntoItsOrbAndBurstsItWhenFull()
        {
            Health dummy = Unit("Dummy", 100);
            Enemy(dummy, "dummy");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 dummy\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            Health lich = Unit("Lich", 40, "hero");
            CastingBar(lich);
            var orb = Child(lich.transform, "Orb");
            orb.SetActive(false);
            // The orb effect is cast on spawn; with damageLvl at 0 the orb's amounts do not grow
            // with level, which keeps the numbers below fixed.
            OnSpawn(lich, Part<LichOrbEffect>(lich).Set("orbVisual", orb).Set("damageBase", 5f).Set("damageLvl", 0f));
            var burst = Part<TargetClosestLegoSkill>(lich, "Burst").Set("range", 8f).Set("autoCast", false);
            var blast = burst.gameObject.AddComponent<DamageManualEffect>().Set("scales", new List<string>());
            burst.Set("effects", new List<EffectBase> { burst.gameObject.AddComponent<LichDamageConsumeEffect>().Set("damageEffect", blast), blast });
            // The burst has autoCast off, so it is cast only through this check; Priority 2 sets
            // where the check ranks among the lich's skills.
            Part<LichOrbCastCheck>(lich).Set("nextSkill", burst).Priority = 2;
            var drain = Part<LichTargetAllyHealthSkill>(lich);
            drain.Set("effects", new List<EffectBase> { drain.gameObject.AddComponent<LichHPLossEffect>().Set("onDrainEffects", new List<EffectBase>()) });
            SetParty(1000, Hero("lich", lich));
            StartFight(CombatDifficulties.Normal1);
            // The test waits until exactly one unit stands on side 2, the dummy from the wave,
            // before it starts watching that unit's health.
            Assert.True(Engine.RunUntil(() => Units(2).Count == 1, 600));
            Health enemy = Units(2)[0].GetComponent<Health>();
            var changes = new List<float>();
            enemy.OnChangedEvent += change => changes.Add(change);

            Assert.True(Engine.RunUntil(() => enemy.IsDead, 600));
            // Ten drains of 5% fill the orb with 5 + 10 × 5; it bursts on what is left.
            Assert.Equal(Enumerable.Repeat(5f, 10).Append(55f), changes.Select(c => Mathf.Round(c)));
            // The orb visual, hidden before the fight, is still active once the enemy is dead.
            Assert.True(Units(1).Single(u => u.name.StartsWith("Lich")).transform.Find("Orb").gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }
    
        private static void Stats(Health unit, params (string key, float flat)[] stats)
        {
            unit.GetComponent<AttributeController>().Set("startingKeyValues", stats.Select(s => new AttKeyValue(s.key, new AttributeValue(s.flat))).ToList());
        }

        [Fact]
        public void MedusasManaShieldSoaksHitsUntilSpentAndRefills()
        {
            Arena();
            Health medusa = Unit("Medusa", 20, "hero");
            CastingBar(medusa);
            // A flat 40 "hp" on top of the unit's 20 is the bonus health that the shield is sized
            // from.
            Stats(medusa, ("hp", 40));
            OnSpawn(medusa, Part<MedusaManaShieldEffect>(medusa));
            var restore = Part<MedusaManaShieldRestoreEffect>(medusa).Set("baseValue", 3f);
            // From here on, medusa refers to the spawned copy; the earlier calls only set up the
            // prefab.
            medusa = Spawn(medusa, Vector2.zero, 1);
            Engine.Step();
            var taken = new List<float>();
            // The test subscribes after the first step, so only the hits below are recorded.
            medusa.OnChangedEvent += damage => taken.Add(damage);
            EntityController self = medusa.GetComponent<EntityController>();

            // A quarter of the bonus health makes a shield of 10.
            medusa.TakeDamage(new DamagePayload(4));
            medusa.TakeDamage(new DamagePayload(4));
            Assert.Empty(taken);
            // Two hits of 4 spend 8 of the 10 shield; this third hit soaks 2 and lets 2 through.
            medusa.TakeDamage(new DamagePayload(4));
            Assert.Equal(new[] { 2f }, taken);
            // One refill of baseValue 3 gives a shield of 3, so the next hit of 4 lets 1 through.
            medusa.GetComponentsInChildren<MedusaManaShieldRestoreEffect>().Single().Activate(self, self);
            medusa.TakeDamage(new DamagePayload(4));
            Assert.Equal(new[] { 2f, 1f }, taken);
            // Refills stop at the shield's size; haste 50 doubles it.
            for (int i = 0; i < 5; i++)
            {
                medusa.GetComponentsInChildren<MedusaManaShieldRestoreEffect>().Single().Activate(self, self);
            }
            medusa.GetComponent<AttributeController>().AddAttributeValue("cdr", new AttributeValue(0, 50));
            // Five refills of 3 would make 15 but stop at 10; haste 50 doubles that to 20, so 25 −
            // 20 = 5 gets through.
            medusa.TakeDamage(new DamagePayload(25));
            Assert.Equal(new[] { 2f, 1f, 5f }, taken);
            Assert.Empty(Exceptions);
        }

        // Taking 10 sends the unit berserk: no hit kills it for 2 seconds, a disable between them included.
        [Fact]
        public void ABerserkKeepsItsUnitAliveForItsDurationAcrossADisable()
        {
            Arena();
            Health berserker = Unit("Berserker", 20, "hero");
            CastingBar(berserker);
            var timer = Part<CooldownLegoSkill>(berserker).Set("autoCast", false).Set("cooldown", 5f).Set("effects", new List<EffectBase>());
            Part<BerserkRework>(berserker).Set("cooldownLego", timer).Set("damageToBerserk", 10).Set("duration", 2f);
            berserker = Spawn(berserker, Vector2.zero, 1);
            Engine.Step();

            // A hit of 12 passes damageToBerserk 10 and starts the 2-second berserk.
            berserker.TakeDamage(new DamagePayload(12));
            berserker.gameObject.SetActive(false);
            Engine.RunSeconds(1);
            berserker.gameObject.SetActive(true);
            // About 1 second into the berserk, after the unit was disabled and enabled again, a
            // hit of 100 still does not kill it.
            berserker.TakeDamage(new DamagePayload(100));
            Assert.False(berserker.IsDead);
            // After 3.5 seconds in all the berserk has ended, so the next hit of 100 kills.
            Engine.RunSeconds(2.5f);
            berserker.TakeDamage(new DamagePayload(100));
            Assert.True(berserker.IsDead);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheArtificerSpendsArmorOnTurretsWhileItHasEnough()
        {
            Arena();
            Health artificer = Unit("Artificer", 20, "hero");
            artificer.gameObject.AddComponent<SkinController>();
            CastingBar(artificer);
            Stats(artificer, ("armor", 5));
            var turret = Part<SelfTargetSkill>(artificer, "Turret").Set("autoCast", false).Set("effects", new List<EffectBase>());
            var timer = Part<CooldownLegoSkill>(artificer).Set("autoCast", false).Set("cooldown", 0.5f).Set("effects", new List<EffectBase>());
            // The turret skill is cast after the unit has stood still for 1 second, with the 0.5 s
            // cooldown between casts.
            var still = Part<CastOnStillLego>(artificer).Set("duration", 1f).Set("nextSkill", turret).Set("cooldownLego", timer);
            artificer.gameObject.AddComponent<ArtificerTurretBuild>().Set("castOnStill", still);
            artificer.gameObject.AddComponent<ArtificerTurretCounter>();
            artificer = Spawn(artificer, Vector2.zero, 1);
            var built = new List<float>();
            // The test subscribes on the spawned unit's turret skill and records the time of each
            // cast.
            artificer.GetComponentInChildren<SelfTargetSkill>().OnSkillActivated += () => built.Add(Time.time);
            var stats = artificer.GetComponent<AttributeController>();
            Engine.Step();
            artificer.GetComponent<BuffController>().TryGetBuff("turretCount", out BuffBase buff);
            var count = (GenericCounterBuff)buff;
            // The turret counter starts at 2, which matches 5 armor at 2 armor per turret.
            Assert.Equal(2, count.counter);

            Engine.RunSeconds(4);
            // Two turrets of 2 armor each; the last point of armor is not enough for a third.
            Assert.Equal(2, built.Count);
            // The gap between the two builds is about 1.5 s: the 1 s stand-still plus the 0.5 s
            // cooldown.
            Assert.InRange(built[1] - built[0], 1.45f, 1.6f);
            Assert.Equal(1f, stats.GetAttribute("armor").Value);
            Assert.Equal(0, count.counter);
            Assert.Equal("artificerT1", artificer.GetComponent<SkinController>().ExtraID);
            // 1 + 4 gives 5 armor, enough for a third turret, which also moves the skin to its
            // next tier.
            stats.AddAttributeValue("armor", new AttributeValue(4));
            Engine.RunSeconds(1.2f);
            Assert.Equal(3, built.Count);
            Assert.Equal("artificerT2", artificer.GetComponent<SkinController>().ExtraID);
            Assert.Empty(Exceptions);
        }
    
        [Fact]
        public void TheSunsLooksFollowTheDayCycleOfTheFight()
        {
            Enemy(Unit("Dummy", 100), "dummy");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 dummy\na/-/-\n-/-/-\n-/-/-") });
            EnterZone();
            // The sprites are empty and serve only as markers, compared by reference with what the
            // body shows.
            var phases = new[] { "Sun", "Meh", "Moon" }.ToDictionary(p => p, p => Sprite.Create(null, new Rect(), Vector2.zero));
            SkinData skin = Game.Assets.HeroSkins["thesun"][0];
            // The phase sprites are keyed "TheSun_" plus the phase name.
            skin.LoadData("thesun", new SkinPair(), Color.white, new List<Sprite>(), phases.ToDictionary(p => "TheSun_" + p.Key, p => new SkinPair { Sprite = p.Value }), true);
            Health sun = Unit("TheSun", 30, "hero");
            sun.gameObject.AddComponent<SkinController>().HeroSkinID = "thesun";
            sun.gameObject.AddComponent<SunClockSpriteChanger>();
            SetParty(1000, Hero("thesun", sun));
            SkinData announced = null;
            // The test subscribes once the scene is built, so the first skin announcement of the
            // fight is caught.
            OnSceneBuilt = scene => SunClockManager.Instance.OnSkinChange += s => announced = s;
            StartFight(CombatDifficulties.Normal1);
            Engine.RunFrames(2);
            SpriteRenderer body = Units(1).Single(u => u.name.StartsWith("TheSun")).GetComponent<GraphicsContainer>().BodySpriteRenderer;

            Assert.Same(skin, announced);
            Assert.Same(phases["Sun"], body.sprite);
            // A day lasts 20 s, in quarters: sun, dusk, moon, dawn.
            Engine.RunSeconds(5);
            // After 5 s the sun time reads 1, the second quarter of the 20 s day.
            Assert.Equal(1, SunClockManager.Instance.GetSunTime());
            Assert.Same(phases["Meh"], body.sprite);
            Engine.RunSeconds(5);
            Assert.Same(phases["Moon"], body.sprite);
            // 20 s in all is one full day, so the cycle is back at the sun.
            Engine.RunSeconds(10);
            Assert.Same(phases["Sun"], body.sprite);
            Assert.Empty(Exceptions);
        }
    }
}
