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
            Health ogre = Unit("Ogre", 300, "boss");
            Melee(ogre, 1);
            ogre.gameObject.AddComponent<HealthBarBoss>().Set("bossName", "Ogre");
            ogre.gameObject.AddComponent<BossSoftDamageCap>();
            Enemy(ogre, "ogre");
            Enemy(Unit("Imp", 10), "imp");
            Zone.StageBoss = Stage(0, new TextAsset[0], null, new[] { Wave("a: 1 ogre\nb: 2 imp\n-/-/b\n-/a/-\n-/-/-") });
            EnterZone();
            SetParty(KingUnit(1000), Hero("champ", Fighter(50)));

            CombatManager.Instance.LoadBossSpawn();
            GoToCombat();
            Assert.True(Engine.RunUntil(() => Units(2).Count == 3, 600));
            Health boss = Units(2).Single(u => u.IsOfTag("boss")).GetComponent<Health>();
            var fill = (Image)Inspector.Get(Scene.BossBar, "barFill");
            Assert.True(Engine.RunUntil(() => boss.GetCurrent() < 300, 300));
            Engine.Step();
            Assert.True(Scene.BossBar.gameObject.activeSelf);
            Assert.Equal("Ogre", ((TMP_Text)Inspector.Get(Scene.BossBar, "text1")).text);
            Assert.Equal(boss.GetPercentage(), fill.fillAmount);

            // The imps in the corner are still up when the boss falls: the last wave ends with it.
            Assert.True(Engine.RunUntil(() => ResultsScreen, 600));
            Assert.Equal(2, Units(2).Count);
            Assert.Equal(0f, fill.fillAmount);
            Assert.True(CombatManager.Instance.CombatVictory);
            Assert.InRange(ProgressManager.Instance.bossFightDuration, 1f, 10f);
            Engine.RunSeconds(2);
            Assert.False(Scene.BossBar.gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }
    
        [Fact]
        public void TheOwlLandsOnTheLitBonfireAndTheFireMovesOn()
        {
            Health owl = Unit("Owl", 500, "boss");
            owl.gameObject.AddComponent<HealthBarBoss>().Set("bossName", "Owl");
            var cocoon = Part<OwlFrostShieldSkill>(owl).Set("autoCast", false);
            owl.gameObject.AddComponent<OwlMovement>().Set("animator", owl.gameObject.AddComponent<Animator>())
                .Set("frostCocoonSkill", cocoon).Set("headTween", Part<BRAVETOR.Tweens.TweenFloaty>(owl, "Head"));
            Enemy(owl, "owl");
            Zone.StageBoss = Stage(0, new TextAsset[0], null, new[] { Wave("a: 1 owl\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(KingUnit(1000), Hero("champ", Fighter(1)));
            var bonfires = new List<BonfireBehaviour>();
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
            Assert.True(Engine.RunUntil(() => Units(2).Count == 0 && Object.FindObjectsOfType<OwlMovement>().Length == 1, 600));
            EntityController boss = Object.FindFirstObjectByType<OwlMovement>().GetComponent<EntityController>();
            // High above, out of reach, until it comes down on the fire.
            Assert.Equal(EntityType.HiddenUnit, boss.Type);
            Assert.True(Engine.RunUntil(() => boss.Type == EntityType.Unit, 600));
            Assert.Equal(new Vector3(-4, 0), boss.transform.position);
            Assert.False(bonfires[0].IsLit);
            Assert.False(bonfires[1].IsLit);
            Engine.RunSeconds(1.1f);
            Assert.True(bonfires[1].IsLit);
            Assert.Same(bonfires[1], BonfireManager.Instance.GetLitBonfire());
            Assert.True(Scene.BossBar.gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }
    }
}
