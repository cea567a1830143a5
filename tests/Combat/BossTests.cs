/*
 * Builds boss fights and boss mechanics from code. Each test creates units, sets their private
 * fields by name with Set, and either starts a staged boss fight or spawns units straight into an
 * arena. It then steps the engine until a condition holds or a number of seconds has passed. The
 * tests cover the boss health bar, the bonfires used by the owl and frost bosses, bitter cold and
 * the owl's kidnapping egg.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Combat
{
    public class BossTests : CombatTest
    {
        [Fact]
        public void TheBossBarFollowsTheBossAndItsFallEndsTheFight()
        {
            // A 300-health boss with a melee attack, a boss bar and a soft damage cap, fought
            // alongside two 10-health imps.
            Health ogre = Unit("Ogre", 300, "boss");
            BootAssets.Melee(ogre, 1, 1f, 1.5f);
            ogre.gameObject.AddComponent<HealthBarBoss>().Set("bossName", "Ogre");
            ogre.gameObject.AddComponent<BossSoftDamageCap>();
            Enemy(ogre, "ogre");
            Enemy(Unit("Imp", 10), "imp");
            // The wave text defines group a as one ogre and group b as two imps and places them on
            // the grid rows; these make up the three spawned units checked below.
            Stage(Zone.StageBoss, 0, new TextAsset[0], null, new[] { Wave("a: 1 ogre\nb: 2 imp\n-/-/b\n-/a/-\n-/-/-") });
            EnterZone();
            SetParty(1000, Hero("champ", Fighter(50)));

            CombatManager.Instance.LoadBossSpawn();
            GoToCombat();
            Assert.True(Engine.RunUntil(() => Units(2).Count == 3, 600));
            Health boss = Units(2).Single(u => u.IsOfTag("boss")).GetComponent<Health>();
            var fill = (Image)Inspector.Get(Scene.BossBar, "barFill");
            Assert.True(Engine.RunUntil(() => boss.GetCurrent() < 300, 300));
            // One more frame after the first hit lets the bar show the boss's new health.
            Engine.Step();
            Assert.True(Scene.BossBar.gameObject.activeSelf);
            Assert.Equal("Ogre", ((TMP_Text)Inspector.Get(Scene.BossBar, "text1")).text);
            Assert.Equal(boss.GetPercentage(), fill.fillAmount);

            // The imps in the corner are still up when the boss falls: the last wave ends with it.
            Assert.True(Engine.RunUntil(() => ResultsScreen, 600));
            // Only the two imps remain, so the victory came from the boss's fall alone.
            Assert.Equal(2, Units(2).Count);
            Assert.Equal(0f, fill.fillAmount);
            Assert.True(CombatManager.Instance.CombatVictory);
            Assert.InRange(ProgressManager.Instance.bossFightDuration, 1f, 10f);
            // The bar is still up at the results and is hidden within the next two seconds.
            Engine.RunSeconds(2);
            Assert.False(Scene.BossBar.gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }
    
        [Fact]
        public void TheOwlLandsOnTheLitBonfireAndTheFireMovesOn()
        {
            Health owl = Unit("Owl", 500, "boss");
            owl.gameObject.AddComponent<HealthBarBoss>().Set("bossName", "Owl");
            // The frost cocoon skill does not cast on its own; the movement component holds a
            // reference to it.
            var cocoon = Part<OwlFrostShieldSkill>(owl).Set("autoCast", false);
            owl.gameObject.AddComponent<OwlMovement>().Set("animator", owl.gameObject.AddComponent<Animator>())
                .Set("frostCocoonSkill", cocoon).Set("headTween", Part<BRAVETOR.Tweens.TweenFloaty>(owl, "Head"));
            Enemy(owl, "owl");
            Stage(Zone.StageBoss, 0, new TextAsset[0], null, new[] { Wave("a: 1 owl\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(1000, Hero("champ", Fighter(1)));
            var bonfires = new List<BonfireBehaviour>();
            // This runs after the scene is built. The fire at x = -4 starts lit and the one at x =
            // 4 starts unlit, and both go to a new BonfireManager.
            OnSceneBuilt = scene =>
            {
                foreach (float x in new[] { -4f, 4f })
                {
                    var fire = new GameObject("Bonfire").AddComponent<BonfireBehaviour>().Set("isLit", x < 0).Set("effects", new List<EffectBase>());
                    fire.transform.position = new Vector3(x, 0);
                    bonfires.Add(fire);
                }
                new GameObject("Bonfires").AddComponent<BonfireManager>().Set("bonfires", bonfires);
            };

            CombatManager.Instance.LoadBossSpawn();
            GoToCombat();
            // While airborne the owl is not counted among team 2's units, so the wait is for zero
            // units with one OwlMovement present.
            Assert.True(Engine.RunUntil(() => Units(2).Count == 0 && Object.FindObjectsOfType<OwlMovement>().Length == 1, 600));
            EntityController boss = Object.FindFirstObjectByType<OwlMovement>().GetComponent<EntityController>();
            // High above, out of reach, until it comes down on the fire.
            Assert.Equal(EntityType.HiddenUnit, boss.Type);
            Assert.True(Engine.RunUntil(() => boss.Type == EntityType.Unit, 600));
            // The owl lands on the lit fire at x = -4 and puts it out; 1.1 seconds later the other
            // fire is lit and reported by the manager.
            Assert.Equal(new Vector3(-4, 0), boss.transform.position);
            Assert.False(bonfires[0].IsLit);
            Assert.False(bonfires[1].IsLit);
            Engine.RunSeconds(1.1f);
            Assert.True(bonfires[1].IsLit);
            Assert.Same(bonfires[1], BonfireManager.Instance.GetLitBonfire());
            Assert.True(Scene.BossBar.gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }

        /// <summary>
        /// Places one fire per (x, lit) pair on y = 0 and registers the list with a new
        /// BonfireManager, as the owl test does inline.
        /// </summary>
        private static List<BonfireBehaviour> Bonfires(params (float x, bool lit)[] places)
        {
            var fires = places.Select(p =>
            {
                var fire = new GameObject("Bonfire").AddComponent<BonfireBehaviour>().Set("isLit", p.lit).Set("effects", new List<EffectBase>());
                fire.transform.position = new Vector3(p.x, 0);
                return fire;
            }).ToList();
            new GameObject("Bonfires").AddComponent<BonfireManager>().Set("bonfires", fires);
            return fires;
        }

        [Fact]
        public void TheFrostBossDropsAnEggFliesToTheLitBonfireAndPutsItOutThenAnotherLights()
        {
            Arena();
            var fires = Bonfires((-4, false), (4, false));
            Health frost = Unit("FrostBoss", 500, "boss");
            var egg = Child(frost.transform, "Egg");
            egg.SetActive(false);
            // The egg starts inactive under the boss; its chick prefab is a 5-health unit and its
            // hatchDelay is one second.
            var hatch = egg.AddComponent<EggController>().Set("chickPrefab", Unit("Chick", 5).GetComponent<EntityController>())
                .Set("owner", frost.GetComponent<EntityController>()).Set("hatchDelay", 1f);
            frost.gameObject.AddComponent<BossFrostMovement>().Set("animator", frost.gameObject.AddComponent<Animator>()).Set("eggSummon", hatch);
            // The boss is spawned for team 2 at (0, 3), three units above the row of fires at y =
            // 0.
            Transform boss = Spawn(frost, new Vector2(0, 3), 2).transform;
            Engine.Step();
            // None was lit: the manager lit one at random.
            BonfireBehaviour lit = BonfireManager.Instance.GetLitBonfire();
            Assert.Single(fires, f => f.IsLit);

            // After 1.5 seconds the egg is out and the boss has not moved from (0, 3), so the drop
            // comes before the flight.
            Engine.RunSeconds(1.5f);
            Assert.Single(Object.FindObjectsOfType<EggController>());
            Assert.Equal(new Vector3(0, 3), boss.position);
            Assert.True(lit.IsLit);
            Assert.True(Engine.RunUntil(() => !lit.IsLit, 300));
            // The boss ends its flight on the fire it put out.
            Assert.Equal(lit.transform.position, boss.position);
            // The egg hatched two chicks for the boss's side where it fell.
            Assert.Empty(Object.FindObjectsOfType<EggController>());
            var chicks = Units(2).Where(u => u.name.StartsWith("Chick")).ToList();
            Assert.Equal(2, chicks.Count);
            // The chicks appear within 0.75 of (0, 3), where the egg was dropped.
            Assert.All(chicks, c => Assert.InRange(Vector2.Distance(c.transform.position, new Vector2(0, 3)), 0f, 0.75f));
            Assert.Null(BonfireManager.Instance.GetLitBonfire());
            // With no fire lit, 1.1 seconds later the manager lights the other fire, not the one
            // just put out.
            Engine.RunSeconds(1.1f);
            Assert.Same(fires.Single(f => f != lit), BonfireManager.Instance.GetLitBonfire());
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void BitterColdFreezesHeroesUntilALitBonfireThawsThemAndWardsTheColdOff()
        {
            Arena();
            new GameObject("BitterCold").AddComponent<BitterColdManager>().Set("frostbiteSprite", Sprite.Create(null, new Rect(), Vector2.zero));
            // There is one lit fire at x = -4, whose only effect removes frostbite; the hero
            // stands at x = 4, away from it.
            var fire = Bonfires((-4, true))[0];
            fire.Set("effects", new List<EffectBase> { fire.gameObject.AddComponent<RemoveFrostbiteEffect>() });
            Health hero = Spawn(Unit("Hero", 50, "hero"), new Vector2(4, 0), 1);
            var buffs = hero.GetComponent<BuffController>();
            var legs = hero.GetComponent<MovementController>();

            // After 3.5 seconds away from the fire, the hero has three frostbite stacks and is
            // slowed below base speed.
            Engine.RunSeconds(3.5f);
            Assert.True(buffs.TryGetBuff("Frostbite", out BuffBase frostbite));
            Assert.Equal(3f, ((BRAVETOR.PartyManagement.Synergies.Instances.FrostbiteBuff)frostbite).Stacks);
            Assert.True(legs.IsSlowed());
            Assert.True(legs.GetSpeed() < legs.GetBaseSpeed());

            // By the fire five stacks thaw at once, and the warmth keeps the cold off for a while.
            hero.transform.position = new Vector3(-3, 0);
            Engine.RunSeconds(0.6f);
            Assert.False(buffs.TryGetBuff("Frostbite", out _));
            Assert.True(buffs.TryGetBuff("FrostbiteImmunity", out _));
            Assert.False(legs.IsSlowed());
            Assert.Equal(legs.GetBaseSpeed(), legs.GetSpeed());
            // With the fire off and the hero back at x = 4, the immunity still holds after 2.5
            // seconds, and frostbite returns by 5 seconds.
            fire.TurnOff();
            hero.transform.position = new Vector3(4, 0);
            Engine.RunSeconds(2.5f);
            Assert.False(buffs.TryGetBuff("Frostbite", out _));
            Engine.RunSeconds(2.5f);
            Assert.True(buffs.TryGetBuff("Frostbite", out _));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheOwlKidnapsAHeroIntoAnEggThatFreesItWhereItBreaks()
        {
            // The egg is made on team 2 and handed to the owl's kidnap component by reference.
            Health egg = Unit("KidnapEgg", 10);
            egg.GetComponent<EntityController>().SetTeam(2);
            egg.gameObject.AddComponent<OwlKidnapEgg>().Set("spriteRenderer", egg.gameObject.AddComponent<SpriteRenderer>())
                .Set("floatingTextEffect", egg.gameObject.AddComponent<FloatingTextEffect>());
            Health owl = Unit("Owl", 500, "boss");
            var kidnap = owl.gameObject.AddComponent<OwlKidnapHero>().Set("kidnapEggRef", egg.GetComponent<OwlKidnapEgg>());
            Enemy(owl, "owl");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 owl\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(1000, Hero("champ", Fighter(1, 0.5f)));
            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => Units(2).Count == 1, 600));
            EntityController champ = Units(1).Single(u => u.name.StartsWith("Fighter"));
            Transform looks = champ.GetComponent<GraphicsContainer>().GetGraphicsContainer();
            // The owl actually in the fight is looked up in team 2, so the kidnap is triggered on
            // it rather than on the object built above.
            kidnap = Units(2)[0].GetComponent<OwlKidnapHero>();

            // The owl dives on the party: the king is left, the hero is carried off into an egg.
            kidnap.transform.position = champ.transform.position;
            kidnap.Activate();
            Engine.Step();
            // The hero is hidden: it is no longer a normal unit, its graphics are off and it
            // carries a Hide buff. After two seconds it is still hidden, while the egg is a normal
            // unit.
            Assert.Equal(EntityType.HiddenUnit, champ.Type);
            Assert.False(looks.gameObject.activeSelf);
            var buffs = champ.GetComponent<BuffController>();
            Assert.True(buffs.TryGetBuff("Hide", out _));
            Health shell = Object.FindFirstObjectByType<OwlKidnapEgg>().GetComponent<Health>();
            Engine.RunSeconds(2);
            Assert.Equal(EntityType.HiddenUnit, champ.Type);
            Assert.Equal(EntityType.Unit, shell.GetComponent<EntityController>().Type);

            // Breaking the egg at (2, -1) releases the hero there, visible and without Hide.
            shell.transform.position = new Vector3(2, -1);
            shell.Die();
            Engine.Step();
            Assert.Equal(EntityType.Unit, champ.Type);
            Assert.True(looks.gameObject.activeSelf);
            Assert.False(buffs.TryGetBuff("Hide", out _));
            Assert.Equal(new Vector3(2, -1), champ.transform.position);
            Assert.Empty(Exceptions);
        }
    }
}
