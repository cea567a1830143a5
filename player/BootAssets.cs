using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Data;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inspector data the boot scene holds (prefabs and assets), in its plainest working form. Tests add to it
/// before Boot.BuildBootScene(assets). Prefabs sit under an inactive holder, so they never wake, as assets don't.
/// </summary>
public class BootAssets
{
    public static readonly string[] SynergyIds =
    {
        "hothands", "strategist", "protagonist", "heavenly", "shadybusiness", "frenzy", "woodlander", "cold", "deep",
        "yokai", "mythic", "tough", "rusher"
    };

    public readonly List<SynergyData> Synergies = new List<SynergyData>();
    public readonly List<HeroDataRework> Heroes = new List<HeroDataRework>();
    public readonly List<HeroDataRework> DefaultHeroes = new List<HeroDataRework>();
    public readonly List<ItemData> Items = new List<ItemData>();
    public readonly List<ZoneData> Zones = new List<ZoneData>();
    public readonly ZoneData EventZone;
    public readonly Dictionary<int, AchievementData> Achievements = new Dictionary<int, AchievementData>();
    public readonly Dictionary<string, List<SkinData>> HeroSkins = new Dictionary<string, List<SkinData>>();
    public readonly GameObject TutorialPrefab = Prefab("Tutorial");
    public readonly List<SFXData> Sounds = new List<SFXData>();
    public readonly AchievementNotification AchievementNotification;
    public readonly List<IconData> Icons = new List<IconData>();
    public readonly List<IconData> Borders = new List<IconData>();
    public readonly List<DreekBlessData> RedGods = new List<DreekBlessData>();
    public readonly List<DreekBlessData> BlueGods = new List<DreekBlessData>();
    public readonly List<DuelVariantCard> DuelVariants = new List<DuelVariantCard>();
    public readonly List<EliteHeroInfo> ThemedLevels = new List<EliteHeroInfo>();
    public readonly List<ItemData> MerchantItems = new List<ItemData>();
    public readonly List<ItemData> Cakes = new List<ItemData>();
    public readonly List<ItemData> EventItems = new List<ItemData>();
    public readonly TooltipColumnController TooltipColumn = Inspector.Deserialize(Prefab("Tooltip Column").AddComponent<TooltipColumnController>());
    public readonly GameObject TooltipCell = TooltipCellPrefab<TooltipCell>("Tooltip Cell");
    public readonly GameObject TooltipHeroCell = TooltipCellPrefab<TooltipCellHero>("Tooltip Hero Cell");
    public readonly GameObject CompendiumCell = CompendiumCellPrefab();
    public readonly BuffIcon BuffIcon = BuffIconPrefab();

    private static GameObject holder;

    public BootAssets()
    {
        // The tutorial overlay: a root holding the manager (which destroys the root when done) with its mask, balloon and speaker.
        GameObject tutorial = Boot.Child(TutorialPrefab, "Manager");
        Inspector.Deserialize(tutorial.AddComponent<TutorialManager>()).Set("tutorialParent", Boot.Ui<RectTransform>(tutorial, "Highlighted"))
            .Set("clickMask", Boot.Ui<Image>(tutorial, "Mask").gameObject.AddComponent<RectTransform>())
            .Set("balloonText", Boot.Ui<TextMeshProUGUI>(tutorial, "Balloon")).Set("textBG", Boot.Ui<Image>(tutorial, "Balloon Background"))
            .Set("hotkeyImage", Boot.Ui<Image>(tutorial, "Hotkey"))
            .Set("hotkeyRootObject", Boot.Child(tutorial, "Hotkey Root")).Set("speakerSprite", Boot.Ui<Image>(tutorial, "Speaker"))
            .Set("handTutorialPrefab", Prefab("Tutorial Hand").AddComponent<RectTransform>().gameObject);
        foreach (string id in SynergyIds)
        {
            SynergyData synergy = Prefab(id).AddComponent<SynergyData>();
            synergy.ID = id;
            synergy.Name = id == "mythic" ? "Mythic" : id;
            // Tiers at 2, 4 and 6 heroes; the bonus object each party unit gets in combat.
            synergy.gameObject.AddComponent<SynergyBonusBase>().Set("bonusPrefab", SynergyBonus(id));
            Synergies.Add(synergy);
        }

        // The king (no synergies) and the first thirteen heroes of the code's default order, each with its two synergies:
        // one more than the run pool's minimum of twelve, so the pool editor can take one out; two are Mythic, for the shrine.
        string[] heroSynergies =
        {
            "", "heavenly rusher", "hothands tough", "cold rusher", "protagonist tough", "mythic rusher", "strategist rusher", "woodlander tough",
            "yokai rusher", "mythic tough", "deep tough", "frenzy rusher", "shadybusiness tough", "cold tough"
        };
        for (int i = 0; i < heroSynergies.Length; i++)
        {
            SynergyData[] synergies = heroSynergies[i].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(id => Synergies.First(x => x.ID == id)).ToArray();
            HeroDataRework hero = Hero(HeroDataManager.HeroIDOrder[i], synergies);
            if (i > 0)
            {
                DefaultHeroes.Add(hero);
                // Each hero's themed fights: the stages of its Elite, Elite2 and Elite3 nodes.
                ThemedLevels.Add(new EliteHeroInfo { heroID = hero.ID, stages = Enumerable.Range(1, 3).Select(n => Stage(hero.ID + " Elite" + n, "1 @")).ToList() });
            }
        }

        // One skin per hero; the king has the four the code names by index (2: just-king reward, 1 and 3: events).
        foreach (HeroDataRework hero in Heroes)
        {
            var skins = new List<SkinData>();
            for (int i = 0; i < (hero.ID == "king" ? 4 : 1); i++)
            {
                SkinData skin = Asset<SkinData>(hero.ID + " skin " + i);
                skin.HeroID = hero.ID;
                skin.Set("baseSkin", skin);
                ((SkinPair)Inspector.Get(skin, "heroBaseSkin")).Sprite = Sprite(skin.name);
                skins.Add(skin);
            }
            HeroSkins[hero.ID] = skins;
        }

        string[] scenes = { "Combat", "Combat Frost", "Combat Deep", "Combat Koiland", "Combat Dreek", "Combat Halloween" };
        for (ZoneId id = ZoneId.Forest; id <= ZoneId.Halloween; id++)
        {
            ZoneData zone = Asset<ZoneData>(id.ToString());
            zone.Name = id.ToString();
            zone.zoneId = id;
            zone.CombatSceneName = scenes[(int)id - 1];
            // Dreek's stages mix the followers of its two gods, by turns more of the red god's minions or of the blue god's tanks.
            int stages = 0;
            foreach (FieldInfo field in typeof(ZoneData).GetFields().Where(f => f.FieldType == typeof(StageData)))
            {
                string enemies = id != ZoneId.Dreek ? "2 mn" : stages++ % 2 == 0 ? "2 mn & 1 tn" : "1 mn & 2 tn";
                field.SetValue(zone, Stage(id + " " + field.Name, field.Name == nameof(ZoneData.StageBoss) ? "1 boss" : enemies));
            }
            if (id == ZoneId.Halloween)
            {
                EventZone = zone;
                continue;
            }
            if (Zones.Count > 0)
            {
                Zones[Zones.Count - 1].LockedZones.Add(zone);
            }
            Zones.Add(zone);
        }
        // Each zone's own heroes, which its tooltip shows and its second crown needs: the roster shared out in order.
        for (int i = 0; i < DefaultHeroes.Count; i++)
        {
            ZoneData zone = Zones[i * Zones.Count / DefaultHeroes.Count];
            zone.BelongingHeroes.Add(DefaultHeroes[i]);
            zone.Heroes.Add(DefaultHeroes[i]);
        }

        foreach (AchievementCodes code in Enum.GetValues(typeof(AchievementCodes)))
        {
            AchievementData achievement = Asset<AchievementData>(code.ToString());
            achievement.Index = (int)code;
            achievement.Name = code.ToString();
            Achievements[(int)code] = achievement;
        }
        // The legacy conversion loads these two achievements' triggers unguarded.
        Achievements[(int)AchievementCodes.FatherOfKaiju].AchievementTrigger = new Trigger();
        Achievements[(int)AchievementCodes.ForgottenPrayers].AchievementTrigger = new Trigger();
        Achievements[(int)AchievementCodes.WinNode01].AchievementTrigger = new AchievementTriggerLevelComplete();
        Achievements[(int)AchievementCodes.LoseNode01].AchievementTrigger = new AchievementTriggerLevelComplete { Victory = false };
        // Boss1 to Boss5 fall in the zones of the list in order, as ZonesManager.UnlockThroughAchievement reads them back.
        AchievementCodes[] bosses = { AchievementCodes.Boss1, AchievementCodes.Boss2, AchievementCodes.Boss3, AchievementCodes.Boss4, AchievementCodes.Boss5 };
        for (int i = 0; i < bosses.Length; i++)
        {
            Achievements[(int)bosses[i]].AchievementTrigger = new AchievementTriggerLevelComplete { BossZone = Zones[i] };
        }

        // The sounds: one clip for each sound type. The achievement popup.
        foreach (SoundType type in Enum.GetValues(typeof(SoundType)))
        {
            SFXData sound = Asset<SFXData>(type.ToString());
            sound.Type = type;
            sound.AudioClips = new[] { Clip(type.ToString()) };
            Sounds.Add(sound);
        }
        GameObject popup = Prefab("AchievementNotification");
        popup.AddComponent<RectTransform>();
        AchievementNotification = Inspector.Deserialize(popup.AddComponent<AchievementNotification>()).Set("iconL", Boot.Ui<Image>(popup, "IconL"))
            .Set("iconR", Boot.Ui<Image>(popup, "IconR")).Set("canvas", popup.AddComponent<Canvas>()).Set("title", Boot.Ui<TextMeshProUGUI>(popup, "Title"))
            .Set("subTitle", Boot.Ui<TextMeshProUGUI>(popup, "SubTitle")).Set("sfx", Clip("Achievement"));
        // The profile's icons and borders: the first open, one at the next level, one five levels on, one an event's.
        foreach (List<IconData> icons in new[] { Icons, Borders })
        {
            for (int i = 0; i < 4; i++)
            {
                IconData icon = Asset<IconData>((icons == Icons ? "Icon " : "Border ") + i);
                icon.Image = Sprite(icon.name);
                icon.LevelsToUnlock = i == 2 ? 5 : 1;
                icon.EventUnlock = i == 3;
                icons.Add(icon);
            }
        }
        // Dreek's gods, three a side: each blesses with one combat object and curses with another.
        foreach (List<DreekBlessData> gods in new[] { RedGods, BlueGods })
        {
            for (int i = 0; i < 3; i++)
            {
                DreekBlessData god = Asset<DreekBlessData>((gods == RedGods ? "Red God " : "Blue God ") + i);
                god.Icon = Sprite(god.name);
                god.TooltipKey = god.name.Replace(" ", "");
                god.BlessSkill = Prefab(god.name + " bless");
                god.CurseSkill = Prefab(god.name + " curse");
                gods.Add(god);
            }
        }

        // The duels: the week variants, each with the object its fights show; each hero's duel unit, fighting as a foe does; each zone's creeps,
        // which serve the duels' Nana rounds too, by the keys the duel spawner reads (minion, ranged, caster, tank), and its boss.
        foreach (string id in new[] { "protagonist", "hothands", "frenzy", "deep", "heavenly", "strategist" })
        {
            DuelVariants.Add(Variant(id));
        }
        foreach (HeroDataRework hero in Heroes)
        {
            hero.DuelPrefab = Foe(hero.ID + " (Duel)", 15, "hero").GetComponent<EntityController>();
            hero.DuelPrefab.gameObject.AddComponent<SkinController>().HeroSkinID = hero.ID;
        }
        foreach (ZoneData zone in Zones.Append(EventZone))
        {
            foreach (string key in new[] { "mn", "rn", "cn", "tn" })
            {
                Health creep = ZoneFoe(zone.Name + " " + key, 3, "nana", key == "rn");
                if (zone.zoneId == ZoneId.Dreek)
                {
                    // Dreek's creeps follow one god or the other: the minions and casters the red, the ranged and tanks the blue.
                    creep.GetComponent<EntityController>().Tags.Add(key == "mn" || key == "cn" ? "redGod" : "blueGod");
                }
                zone.EnemySheet.Add(new EnemyKeyPair { Enemy = creep, Keys = new List<string> { key } });
            }
            Health boss = ZoneFoe(zone.Name + " boss", 10, "boss").Set("max", 300f);
            boss.gameObject.AddComponent<HealthBarBoss>();
            boss.gameObject.AddComponent<BossSoftDamageCap>();
            zone.EnemySheet.Add(new EnemyKeyPair { Enemy = boss, Keys = new List<string> { "boss" } });
        }
        Catalogue();
        Phrases();
    }

    /// <summary>
    /// An achievement trigger with no progress logic of its own.
    /// </summary>
    [Serializable]
    public sealed class Trigger : AchievementTriggerBase
    {
    }

    /// <summary>
    /// A synergy's bonus prefab. The five synergies with a behaviour of their own carry it on a bare root, so that the
    /// unit, stats and buffs it looks up (GetComponentPlugged) are the party unit's; the others carry stats levelled by
    /// tier.
    /// </summary>
    private static GameObject SynergyBonus(string id)
    {
        GameObject bonus = Prefab(id + " bonus");
        switch (id)
        {
            case "protagonist":
                Inspector.Deserialize(bonus.AddComponent<ProtagonistBonus>()).Set("buffIcon", Sprite("Protagonist")).Set("radius", 3f);
                break;
            case "shadybusiness":
                Inspector.Deserialize(bonus.AddComponent<ShadyBusinessBonus>());
                break;
            case "strategist":
                var damageUp = Inspector.Deserialize(bonus.AddComponent<StrategistEffect>()).Set("buffIcon", Sprite("Strategist"));
                Inspector.Deserialize(bonus.AddComponent<StrategistBonus>()).Set("spawner", StrategistSpawnerPrefab()).Set("effects", new List<EffectBase> { damageUp });
                break;
            case "hothands":
                var haste = Inspector.Deserialize(bonus.AddComponent<HotHandEffect>()).Set("buffIcon", Sprite("HotHand"));
                Inspector.Deserialize(bonus.AddComponent<HotHandSpawner>()).Set("hotHandPrefab", Projectile("Hot Hand"))
                    .Set("entity", PartySide(Boot.Child(bonus, "Owner"))).Set("hotHandEffect", haste);
                break;
            case "woodlander":
                Inspector.Deserialize(bonus.AddComponent<WoodlandsSynergyManager>()).Set("cluePickUp", Projectile("Clue")).Set("woodlandsTreeStump", TreeStumpPrefab())
                    .Set("pickUpEffects", new List<EffectBase> { bonus.AddComponent<WoodlandsEffect>() });
                break;
            default:
                bonus.AddComponent<AttributeController>();
                break;
        }
        return bonus;
    }

    /// <summary>
    /// The party's side for what a synergy puts on the field: an entity of the party's team that no search takes for a
    /// unit.
    /// </summary>
    private static EntityController PartySide(GameObject go)
    {
        EntityController entity = go.AddComponent<EntityController>().Set("team", Teams.Party).Set("originalTeam", Teams.Party);
        entity.Type = EntityType.NoType;
        return entity;
    }

    /// <summary>
    /// The strategist's spawner, put at the root by the bonus: one capture zone at a time in a corner of the field,
    /// whose capture gives the party the bonus's effects, and its aura between zones.
    /// </summary>
    private static StrategistSpawner StrategistSpawnerPrefab()
    {
        GameObject go = Prefab("Strategist Spawner");
        EntityController side = PartySide(go);
        AuraEmitter aura = Inspector.Deserialize(go.AddComponent<AuraEmitter>()).Set("startsOn", false);
        GameObject zone = Prefab("Strategist Capture");
        PartySide(zone);
        return Inspector.Deserialize(go.AddComponent<StrategistSpawner>()).Set("StrategistPrefab", CaptureZone<StrategistCapture>(zone)).Set("entity", side)
            .Set("auraEmitter", aura);
    }

    /// <summary>
    /// A capture zone (the strategists' or the strategist duel variant's): its circle, the fill its capture shows, the
    /// fade when taken and its sound.
    /// </summary>
    private static T CaptureZone<T>(GameObject go) where T : StrategistCapture
    {
        return Inspector.Deserialize(go.AddComponent<T>()).Set("circleBase", Boot.Ui<Image>(go, "Base")).Set("circleFill", Boot.Ui<Image>(go, "Fill"))
            .Set("fader", Inspector.Deserialize(go.AddComponent<FadeAndDieImage>())).Set("audioClip", Clip("Capture"));
    }

    /// <summary>
    /// The woodlanders' tree stump: each clue found grows it a stage; the last heals the whole party and leaves a
    /// healing ground around it.
    /// </summary>
    private static WoodlandsTreeStump TreeStumpPrefab()
    {
        GameObject go = Prefab("Woodlands Tree Stump");
        List<Sprite> stages = Enumerable.Range(0, 7).Select(i => Sprite("Tree Stump " + i)).ToList();
        go.AddComponent<SpriteRenderer>().sprite = stages[0];
        PartySide(go);
        Inspector.Deserialize(go.AddComponent<AttributeController>());
        Inspector.Deserialize(go.AddComponent<GraphicsContainer>());
        var heal = Inspector.Deserialize(go.AddComponent<MassBuffSkill>()).Set("range", 60f).Set("isGlobal", true)
            .Set("effects", new List<EffectBase> { Inspector.Deserialize(go.AddComponent<PercentageHealEffect>()) });
        GameObject ground = Boot.Child(go, "Healing Ground", false);
        Inspector.Deserialize(ground.AddComponent<AuraEmitter>()).Set("radius", 3f).Set("refreshRate", 1f).Set("targetsEnemies", false).Set("targetsAllies", true)
            .Set("auraEffects", new List<EffectBase> { Inspector.Deserialize(ground.AddComponent<HealEffect>()).Set("HealAmount", 5f) });
        return Inspector.Deserialize(go.AddComponent<WoodlandsTreeStump>()).Set("healInitial", heal).Set("healAfter", ground).Set("stages", stages);
    }

    /// <summary>
    /// A hero prefab with its unit components, id, name and synergies, added to Heroes. Its combat unit keeps its
    /// formation place and hits what comes in reach, and its shadow is the foe of its themed fights; the king's unit
    /// is steered by the player, guarded by each living hero, and takes the bag's stats in king-only runs.
    /// </summary>
    public HeroDataRework Hero(string id, params SynergyData[] synergies)
    {
        GameObject go = Prefab(id);
        go.AddComponent<EntityController>().Tags.AddRange(synergies.Select(x => x.ID).Prepend("hero").Append(id));
        Inspector.Deserialize(go.AddComponent<AttributeController>());
        go.AddComponent<SkinController>().HeroSkinID = id;
        Inspector.Deserialize(go.AddComponent<TooltipAttributeOperator>());
        HeroDataRework hero = Inspector.Deserialize(go.AddComponent<HeroDataRework>());
        hero.ID = id;
        hero.Name = id;
        hero.HeroSynergies = synergies.ToList();
        hero.HeroPrefab = Unit(id + " unit").Set("max", 100f);
        GameObject unit = hero.HeroPrefab.gameObject;
        if (id == "king")
        {
            unit.AddComponent<KingController>();
            unit.AddComponent<SkinController>().HeroSkinID = id;
            unit.AddComponent<PlayerInputMovement>().Set("bolinhas", Boot.Child(unit, "Dots")).Set("setinha", Boot.Child(unit, "Arrow"));
            unit.AddComponent<KingDamageReduction>();
            Boot.Child(unit, "King Only").AddComponent<JKJKBuff>();
        }
        else
        {
            Melee(hero.HeroPrefab, 15, 1, 2);
            Part<PointFollowerMovement>(hero.HeroPrefab);
            hero.ShadowHeroPrefab = ZoneFoe(id + " shadow", 15, "hero").Set("max", 100f);
        }
        Heroes.Add(hero);
        return hero;
    }

    /// <summary>
    /// A duel week variant, named for its synergy: its card and the object its fights show. Protagonist, hot hands and
    /// heavenly give each spawned unit its modifier; frenzy also keeps the arena's frenzy level on a meter, deep also
    /// heals one unit of each blow's side by a quarter of it, strategist is a capture point at the arena's centre.
    /// </summary>
    private static DuelVariantCard Variant(string id)
    {
        DuelVariantCard variant = Asset<DuelVariantCard>("Variant " + id);
        variant.Icon = Sprite(variant.name);
        variant.ColorID = id;
        variant.TextId = "duelVariant_" + id;
        GameObject arena = variant.VariantObject = Prefab("Variant Object " + id);
        switch (id)
        {
            case "protagonist":
                Inspector.Deserialize(Modifier(arena, id).AddComponent<DuelProtagonistVariant>()).Set("buffIcon", Sprite(id));
                break;
            case "hothands":
                GameObject hands = Modifier(arena, id);
                DuelHotHandsVariant haste = Inspector.Deserialize(hands.AddComponent<DuelHotHandsVariant>()).Set("buffIcon", Sprite(id));
                hands.AddComponent<OnHitRegisterer>().Set("effectList", new List<EffectBase> { haste });
                break;
            case "frenzy":
                Inspector.Deserialize(Modifier(arena, id).AddComponent<DuelFrenzyVariantOnHero>());
                FrenzyMeter meter = Boot.Ui<FrenzyMeter>(arena, "Frenzy Meter").Set("scoreText", Boot.Ui<TextMeshProUGUI>(arena, "Frenzy Level"));
                Inspector.Deserialize(arena.AddComponent<DuelFrenzyVariantController>()).Set("frenzyMeter", meter);
                break;
            case "deep":
                GameObject depths = Modifier(arena, id);
                SpriteRenderer hook = Boot.Child(depths, "Hook").AddComponent<SpriteRenderer>();
                hook.sprite = Sprite("Hook");
                hook.color = new Color(1f, 1f, 1f, 0f);
                Inspector.Deserialize(depths.AddComponent<DuelVariantDeepExecute>()).Set("hookSprite", hook);
                Arena(arena);
                HealManualEffect heal = Inspector.Deserialize(arena.AddComponent<HealManualEffect>());
                // One heal a frame: the blow's side gets a quarter of it in all, on the first of its units.
                var once = Inspector.Deserialize(arena.AddComponent<ActivationsCapEffect>()).Set("effects", new List<EffectBase> { heal });
                AoEEffect side = Inspector.Deserialize(arena.AddComponent<AoEEffect>()).Set("radius", 60f).Set("targetType", TargetType.Ally)
                    .Set("ignoreTarget", true).Set("isGlobal", true).Set("effects", new List<EffectBase> { once });
                var skill = Inspector.Deserialize(arena.AddComponent<SelfTargetSkill>()).Set("autoCast", false).Set("effects", new List<EffectBase> { side });
                Inspector.Deserialize(arena.AddComponent<DuelVariantDeepLifesteal>()).Set("healEffect", heal).Set("baseSkill", skill);
                break;
            case "heavenly":
                GameObject halo = Modifier(arena, id);
                DamageManualEffect smite = Inspector.Deserialize(halo.AddComponent<DamageManualEffect>()).Set("scales", new List<string>());
                AoEEffect around = Inspector.Deserialize(halo.AddComponent<AoEEffect>()).Set("radius", 1.5f).Set("createOnTarget", true)
                    .Set("effects", new List<EffectBase> { smite });
                Inspector.Deserialize(halo.AddComponent<DuelVariantHeavenlyHealTrigger>()).Set("effects", new List<EffectBase> { around })
                    .Set("damageManualEffect", smite).Set("canvasGroup", Boot.Ui<CanvasGroup>(halo, "Flash"));
                break;
            case "strategist":
                Arena(arena);
                GameObject contested = Boot.Child(arena, "Contested", false);
                contested.AddComponent<TextMeshProUGUI>().text = "Contested";
                var show = Inspector.Deserialize(arena.AddComponent<ToogleGameObjectsSkill>()).Set("autoCast", false).Set("duration", 0.5f)
                    .Set("enableObjects", new List<GameObject> { contested });
                var capture = CaptureZone<DuelVariantStrategistCapture>(arena).Set("contestedSkill", show);
                capture.Effects.Add(Inspector.Deserialize(arena.AddComponent<StrategistEffect>()).Set("buffIcon", Sprite("Strategist")));
                break;
        }
        return variant;
    }

    /// <summary>
    /// A variant's part for each unit: the prefab that the variant object's disperser copies onto every spawned unit.
    /// </summary>
    private static GameObject Modifier(GameObject arena, string id)
    {
        GameObject modifier = Prefab("Variant Modifier " + id);
        arena.AddComponent<DuelVariantHeroDisperser>().Set("variantModifier", modifier);
        return modifier;
    }

    /// <summary>
    /// A variant object that acts in the fight itself: its team and stats, and no unit for anyone to target.
    /// </summary>
    private static void Arena(GameObject arena)
    {
        arena.AddComponent<EntityController>().Type = EntityType.NoType;
        Inspector.Deserialize(arena.AddComponent<AttributeController>());
    }

    /// <summary>
    /// A foe of its kind (a creep "nana", a hero's shadow or duel unit "hero", a boss): a combat unit with its starting
    /// health that goes for the closest foe and hits it, or shoots it.
    /// </summary>
    private Health Foe(string name, float damage, string kind, bool ranged = false)
    {
        Health unit = Unit(name);
        unit.GetComponent<AttributeController>().Set("startingKeyValues", new List<AttKeyValue> { new AttKeyValue { Key = "hp", Value = new AttributeValue(50) } });
        unit.GetComponent<EntityController>().Tags.Add(kind);
        if (ranged)
        {
            Shooter(unit, damage, 1, 6);
        }
        else
        {
            Melee(unit, damage, 1, 1.5f);
        }
        Part<PetKitingMovement>(unit);
        return unit;
    }

    /// <summary>
    /// A zone's foe (a creep, a hero's shadow, a boss), stronger with each endless loop; creeps and shadows take the
    /// combat spawner's stats for their kind.
    /// </summary>
    private Health ZoneFoe(string name, float damage, string kind, bool ranged = false)
    {
        Health unit = Foe(name, damage, kind, ranged);
        Inspector.Deserialize(unit.gameObject.AddComponent<SpawnerScale>());
        if (kind != "boss")
        {
            Inspector.Deserialize(unit.gameObject.AddComponent<LoopAttributeScaler>()).Set("getNanaStats", true);
        }
        return unit;
    }

    /// <summary>
    /// A combat unit prefab: identity, stats, looks, health, buffs, skills, on-hit effects, a body that moves and a
    /// collider that projectiles hit.
    /// </summary>
    public Health Unit(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<EntityController>();
        Inspector.Deserialize(go.AddComponent<AttributeController>());
        GameObject graphics = Boot.Child(go, "Graphics");
        GraphicsContainer looks = Inspector.Deserialize(go.AddComponent<GraphicsContainer>()).Set("graphics", graphics.transform);
        looks.BodySpriteRenderer = Boot.Child(graphics, "Body").AddComponent<SpriteRenderer>();
        looks.handSpriteRenderer = Boot.Child(graphics, "Hand").AddComponent<SpriteRenderer>();
        looks.WeaponSpriteRenderer = Boot.Child(graphics, "Weapon").AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        go.AddComponent<OnHitController>();
        Inspector.Deserialize(go.AddComponent<BuffController>()).Set("buffIconPrefab", BuffIcon)
            .Set("rectTransform", Boot.Child(go, "Buffs").AddComponent<RectTransform>());
        Inspector.Deserialize(go.AddComponent<SkillController>());
        Inspector.Deserialize(go.AddComponent<MovementController>());
        return Inspector.Deserialize(go.AddComponent<Health>());
    }

    /// <summary>
    /// A component (skill, effect, mover) on its own child of the unit, as the prefabs hold them.
    /// </summary>
    public static T Part<T>(Component unit, string name = null) where T : Component
    {
        return Inspector.Deserialize(Boot.Child(unit.gameObject, name ?? typeof(T).Name).AddComponent<T>());
    }

    /// <summary>
    /// A hit on the closest enemy in range, carrying the unit's on-hit effects.
    /// </summary>
    public static MeleeSkill Melee(Health unit, float damage, float cooldown, float range)
    {
        MeleeSkill skill = Part<MeleeSkill>(unit).Set("damage", damage).Set("damagePerLevel", 0f).Set("cooldown", cooldown).Set("range", range);
        return skill.Set("HitEffects", new List<EffectBase> { skill.gameObject.AddComponent<OnHitPointEffect>() });
    }

    /// <summary>
    /// A ranged skill whose arrows hit enemies only, carrying a hit of the given damage and the unit's on-hit effects.
    /// </summary>
    public static ProjectileSkill Shooter(Health unit, float damage, float cooldown, float range)
    {
        ProjectileSkill skill = Part<ProjectileSkill>(unit).Set("Cooldown", cooldown).Set("Range", range).Set("DummyProjectilePrefab", Projectile());
        skill.gameObject.AddComponent<SingleTargeterInjector>();
        DamageManualEffect hit = Inspector.Deserialize(skill.gameObject.AddComponent<DamageManualEffect>()).Set("mutableBaseDamage", damage);
        return skill.Set("ProjectileEffects", new List<EffectBase> { hit.Set("scales", new List<string> { "dmg" }), skill.gameObject.AddComponent<OnHitPointEffect>() });
    }

    /// <summary>
    /// A plain projectile prefab, seen as it flies (or, launched still, where it waits to be picked up).
    /// </summary>
    public static DummyProjectile Projectile(string name = "Arrow")
    {
        GameObject go = ProjectileBody(name);
        go.AddComponent<SpriteRenderer>();
        return Inspector.Deserialize(go.AddComponent<DummyProjectile>());
    }

    /// <summary>
    /// A lego projectile: it reads its shooter's stats and carries the shooter's on-hit effects besides its own hit.
    /// </summary>
    public static SmartProjectile SmartArrow(string name, float damage)
    {
        GameObject go = ProjectileBody(name);
        go.AddComponent<AttributeController>();
        go.AddComponent<OnHitController>();
        DamageManualEffect hit = Inspector.Deserialize(go.AddComponent<DamageManualEffect>()).Set("mutableBaseDamage", damage).Set("scales", new List<string>());
        return Inspector.Deserialize(go.AddComponent<SmartProjectile>()).Set("effects", new List<EffectBase> { hit, go.AddComponent<OnHitPointEffect>() });
    }

    /// <summary>
    /// A projectile's prefab root: a trigger circle on a body that its move drives.
    /// </summary>
    private static GameObject ProjectileBody(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<EntityController>().Type = EntityType.Projectile;
        go.AddComponent<Rigidbody2D>();
        CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = 0.2f;
        return go;
    }

    /// <summary>
    /// The icon a unit's buffs show: its stack counter and image.
    /// </summary>
    private static BuffIcon BuffIconPrefab()
    {
        GameObject go = Prefab("BuffIcon");
        go.AddComponent<RectTransform>();
        return Inspector.Deserialize(go.AddComponent<BuffIcon>()).Set("counter", Boot.Ui<TextMeshProUGUI>(go, "Counter")).Set("image", Boot.Ui<Image>(go, "Image"));
    }

    /// <summary>
    /// A stage of one wave of the given enemies: the zone's minion Nana, its boss, or "@", the themed hero's shadow.
    /// </summary>
    private static StageData Stage(string name, string enemies)
    {
        StageData stage = Asset<StageData>(name);
        stage.ForcedWavesEnd.Add(new TextAsset("a: " + enemies + "\n-/a/-") { name = name + " wave" });
        return stage;
    }

    /// <summary>
    /// ItemManager's item prefabs (ID = index in the item list): basic items, one of each rarity, foods, the special
    /// items, the merchant's wares, a cake and the event's candy.
    /// </summary>
    private void Catalogue()
    {
        ItemData Add(string name, string rarity, int cost, params (string key, float flat, ItemGroupType group)[] stats)
        {
            ItemData item = Inspector.Deserialize(Prefab(name).AddComponent<ItemData>());
            item.Name = name;
            item.Sprite = Sprite(name);
            item.Rarity = rarity;
            item.Cost = cost;
            item.ID = Items.Count.ToString();
            item.Index = Items.Count;
            foreach (var (key, flat, group) in stats)
            {
                item.itemEffects.Add(new ItemAux { Attribute = new AttKeyValue(key, new AttributeValue(flat, 0)), Group = group });
            }
            Items.Add(item);
            return item;
        }

        ItemData sword = Add("Sword", "common", 3, ("ad", 5, ItemGroupType.Solo));
        ItemData sword2 = Add("Sword2", "common", 5, ("ad", 10, ItemGroupType.Solo));
        ItemData sword3 = Add("Sword3", "common", 8, ("ad", 15, ItemGroupType.Solo));
        sword.IsBasic = sword2.IsBasic = sword3.IsBasic = true;
        sword2.Removed = sword3.Removed = true;
        sword2.Refine = 1;
        sword3.Refine = 2;
        sword.gameObject.AddComponent<RefineController>().Set("nextLevel", sword2);
        sword2.gameObject.AddComponent<RefineController>().Set("nextLevel", sword3).Set("previousLevel", sword);
        sword3.gameObject.AddComponent<RefineController>().Set("previousLevel", sword2);
        Add("Shield", "common", 2, ("hp", 20, ItemGroupType.Solo));
        Add("Lance", "common", 2, ("ad", 4, ItemGroupType.Solo)).itemEffects[0].Restrictions.Add("front");
        Add("Bow", "rare", 5, ("ad", 2, ItemGroupType.Party));
        Add("Staff", "epic", 8, ("ap", 8, ItemGroupType.Solo));
        Add("Crown", "legendary", 12, ("hp", 50, ItemGroupType.Solo));
        ItemData apple = Add("Apple", "consumable", 2, ("hp", 10, ItemGroupType.Solo));
        apple.IsConsumable = apple.IsBasicConsumable = true;
        ItemData pie = Add("Pie", "consumable", 2, ("ad", 3, ItemGroupType.Solo));
        pie.IsConsumable = pie.IsBasicConsumable = true;

        ItemData Box(string name, int tier)
        {
            ItemData box = Add(name, "unique", 4);
            box.gameObject.AddComponent<AttributeController>().Set("startingKeyValues", new List<AttKeyValue> { new AttKeyValue("tier", new AttributeValue(tier, 0)) });
            return box;
        }
        Box("Lootbox", 2).gameObject.AddComponent<ItemMetaLootbox>();
        ItemData coal = Add("Coal", "consumable", 0);
        coal.Removed = true;
        Box("Present", 3).gameObject.AddComponent<ItemMetaDuelPresent>().Set("coalRef", coal);
        Add("Golden Ticket", "unique", 6).gameObject.AddComponent<ItemMetaGoldenReroll>().Set("sfx", Fx());
        Add("Dice", "unique", 6).gameObject.AddComponent<ItemMetaRerollOnSell>().Set("effect", Fx());
        MerchantItems.AddRange(new[]
        {
            Add("Trinket", "common", 4, ("armor", 1, ItemGroupType.Solo)), Add("Wares", "rare", 7, ("armor", 3, ItemGroupType.Solo)),
            Add("Relic", "epic", 10, ("armor", 5, ItemGroupType.Solo)), Add("Idol", "legendary", 14, ("armor", 8, ItemGroupType.Solo))
        });
        ItemData cake = Add("Cake", "consumable", 3, ("hp", 30, ItemGroupType.Solo));
        cake.IsConsumable = true;
        Cakes.Add(cake);
        ItemData candy = Add("Candy", "consumable", 1, ("hp", 5, ItemGroupType.Solo));
        candy.IsConsumable = candy.Removed = true;
        EventItems.Add(candy);

        // The items whose work is done in a fight, by their skill (an inactive child): a piggy bank paying out after the
        // fight, a glass shiv breaking after its first fight, orbs circling their hero and shooting, a wormhole on hit.
        GameObject Skill(ItemData item)
        {
            item.Skill = Boot.Child(item.gameObject, "Skill", false);
            item.Skill.AddComponent<ItemMeta>();
            return item.Skill;
        }
        Skill(Add("Piggy Bank", "unique", 4)).AddComponent<ItemMetaPigbank>().Set("piggybankSfx", Clip("Piggy Bank"));
        ItemData shiv = Add("Glass Shiv", "unique", 6, ("ad", 20, ItemGroupType.Solo));
        var shivAttributes = shiv.gameObject.AddComponent<AttributeController>();
        var broken = new List<ItemAux> { new ItemAux { Attribute = new AttKeyValue("ad", new AttributeValue(1, 0)), Group = ItemGroupType.Solo } };
        var breaker = Skill(shiv).AddComponent<ItemMetaTransformEndCombat>().Set("itemAtt", shivAttributes).Set("itemData", shiv)
            .Set("newSprite", Sprite("BrokenShiv")).Set("newStats", broken).Set("effect", Fx());
        shiv.gameObject.AddComponent<GlassShivSaveCheck>().Set("itemAtt", shivAttributes).Set("glassShiv", breaker);
        GameObject orb = SmartArrow("Orb", 5).gameObject;
        GameObject rune = Prefab("Arcane Rune");
        rune.AddComponent<ArcaneRuneProjectileSpawner>().Set("orbProjectile", orb.AddComponent<SmartAutoLaucher>());
        GameObject orbs = Skill(Add("Orbs", "unique", 5));
        orbs.AddComponent<ItemOrbs>().Set("arcaneSpawnerPrefab", rune.GetComponent<ArcaneRuneProjectileSpawner>()).Set("positionsPivot", orbs.transform);
        GameObject wormhole = Skill(Add("Wormhole", "unique", 5));
        var exit = wormhole.AddComponent<ItemWormHole>().Set("exitPointReference", WormholeExit());
        wormhole.AddComponent<OnHitRegisterer>().Set("effectList", new List<EffectBase> { exit });
    }

    /// <summary>
    /// The wormhole's exit, open for half a second: it swallows the target the wormhole sends it and drops it beside
    /// itself.
    /// </summary>
    private static GameObject WormholeExit()
    {
        GameObject go = Prefab("Wormhole Exit");
        go.AddComponent<EntityController>().Type = EntityType.NoType;
        Inspector.Deserialize(go.AddComponent<SkillController>());
        ChompEffect swallow = Inspector.Deserialize(go.AddComponent<ChompEffect>()).Set("duration", 0.5f);
        Inspector.Deserialize(go.AddComponent<PredifinedTargeterSkill>()).Set("effects", new List<EffectBase> { swallow });
        go.AddComponent<Utility.DestroyAfterSeconds>().Seconds = 0.5f;
        return go;
    }

    /// <summary>
    /// The English phrases the code reads with no fallback, for the keys the boot's own data leads to: the synergies'
    /// texts, tiers and texts in a fight, the basic items' stat tooltips (an empty "_Ext" phrase means the plain
    /// one), the items' descriptions, the Maw's and the classic shop's texts and tooltips and the duel variants'
    /// tooltips (a tooltip key and its lines 1 to 3).
    /// </summary>
    private void Phrases()
    {
        var phrases = new Dictionary<string, string>
        {
            ["Tier"] = "Tier", ["Tier Locked"] = "Tier Locked", ["max tier"] = "max tier", ["hero"] = "hero", ["synergyHeroes"] = "heroes",
            ["for next tier"] = "for next tier", ["holdShiftForMoreInfo"] = "Hold Shift for more info", ["itemDesc_BrokenShiv"] = "A broken shiv.",
            ["maw_no_cost"] = "no cost", ["gold"] = "gold", ["Synergies"] = "Synergies", ["Tokens"] = "Tokens", ["Continue"] = "Continue",
            ["mawtooltip"] = "The Maw", ["mawtooltip1"] = "Drop a hero or an item here to sell it.", ["mawtooltip2"] = "", ["mawtooltip3"] = "",
            ["synergiesfasttooltip"] = "Synergies", ["synergiesfasttooltip1"] = "Heroes sharing a synergy grow stronger together.",
            ["synergiesfasttooltip2"] = "", ["synergiesfasttooltip3"] = "", ["tokensfasttooltip"] = "Tokens",
            ["tokensfasttooltip1"] = "Spend a synergy's tokens to level up its heroes.", ["tokensfasttooltip2"] = "", ["tokensfasttooltip3"] = "",
            ["Suspicious Bag"] = "Suspicious Bag", ["Woodlander_x_of_y"] = "of", ["Woodlander_Sanctuary_Done"] = "The sanctuary stands!",
            ["duelVariantLoading"] = "Variant", ["duelVariantLoading1"] = "This week's variant is on its way.", ["duelVariantLoading2"] = "",
            ["duelVariantLoading3"] = ""
        };
        foreach (SynergyData synergy in Synergies)
        {
            phrases["synergyName_" + synergy.Name] = synergy.Name;
            phrases["synergyDesc_" + synergy.Name] = phrases["synergyDescExt_" + synergy.Name] = synergy.Name + " heroes grow stronger together.";
            phrases["synergyFlavor_" + synergy.Name] = "";
        }
        foreach (ItemData item in Items)
        {
            phrases["itemDesc_" + item.Name] = item.Name + ".";
        }
        foreach (DuelVariantCard variant in DuelVariants)
        {
            phrases[variant.TextId] = variant.name;
            phrases[variant.TextId + "1"] = "This week's duels play under the " + variant.ColorID + " variant.";
            phrases[variant.TextId + "2"] = phrases[variant.TextId + "3"] = "";
        }
        foreach (string stat in Items.Where(x => x.IsBasic).SelectMany(x => x.itemEffects).Select(x => x.Attribute.Key))
        {
            string key = "AttributeBasicTooltip_" + stat;
            phrases["skillTitle_" + key] = "Basic item";
            phrases["skillDesc_" + key] = "Raises its hero's " + stat + ".";
            phrases["skillCd_" + key] = phrases["skillTitle_" + key + "_Ext"] = phrases["skillCd_" + key + "_Ext"] = phrases["skillDesc_" + key + "_Ext"] = "";
        }
        foreach (var (key, text) in phrases)
        {
            LeanLocalization.AddPhrase("EN", key, text);
        }
    }

    private static FXEffect Fx() => Inspector.Deserialize(Prefab("Fx").AddComponent<FXEffect>());

    /// <summary>
    /// A tooltip cell prefab: its four texts and, for hero cells, the list its stat lines go to.
    /// </summary>
    private static GameObject TooltipCellPrefab<T>(string name) where T : TooltipCell
    {
        GameObject cell = Prefab(name);
        cell.AddComponent<RectTransform>();
        T script = Inspector.Deserialize(cell.AddComponent<T>());
        foreach (string text in new[] { "title", "synergy", "description", "small" })
        {
            script.Set(text, Boot.Ui<TextMeshProUGUI>(cell, text));
        }
        if (script is TooltipCellHero)
        {
            script.Set("statusList", Boot.Child(cell, "Status"));
            script.statPrefab = Inspector.Deserialize(Prefab(name + " Stat").AddComponent<TextMeshProUGUI>()).gameObject;
        }
        return cell;
    }

    /// <summary>
    /// The compendium's cell: the item's icon on its rarity border, or the locked look.
    /// </summary>
    private static GameObject CompendiumCellPrefab()
    {
        GameObject cell = Prefab("Compendium Cell");
        var script = Inspector.Deserialize(cell.AddComponent<CompendiumCell>());
        foreach (string image in new[] { "icon", "bg", "selectedPointer", "selectedButton" })
        {
            script.Set(image, Boot.Ui<Image>(cell, image));
        }
        script.Set("lockedSprite", Sprite("locked")).Set("lockedBg", Sprite("locked bg"));
        cell.AddComponent<Button>();
        cell.AddComponent<ScrollButtonSelector>();
        return cell;
    }

    /// <summary>
    /// The interaction assets and their phrases, as the editor converts Resources/Interactions with the game's own
    /// parser (InteractionNodeData.LoadInteractions, InteractionNodeDataRework.Load): rewards typed from the option
    /// lines ("Type value [value|word ...]"), texts put in the phrase table. The parser needs the awake boot scene.
    /// </summary>
    public static List<InteractionNodeDataRework> Interactions(InteractionNodeData data)
    {
        typeof(InteractionNodeData).GetMethod("LoadInteractions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data, null);
        var assets = new List<InteractionNodeDataRework>();
        foreach (InteractionNodeValues values in data.nodeDataList)
        {
            var asset = Asset<InteractionNodeDataRework>(values.name);
            asset.Load(values);
            string name = asset.NodeName = asset.NodeName.Trim();
            LeanLocalization.AddPhrase("EN", "InteractionTitle_" + name, name);
            LeanLocalization.AddPhrase("EN", "InteractionDesc_" + name, values.nodeDescription.Trim());
            for (int i = 0; i < asset.Triggers.Count; i++)
            {
                InteractionNodeTriggerRework trigger = asset.Triggers[i];
                trigger.Trigger = trigger.Trigger.Substring("if-".Length);
                trigger.Rewards = trigger.RewardsOld.Select(Reward).ToList();
                LeanLocalization.AddPhrase("EN", $"InteractionOption_{name}_{trigger.Trigger}", values.triggers[i].optionDescription.Trim());
                LeanLocalization.AddPhrase("EN", $"InteractionConsequence_{name}_{trigger.Trigger}", values.triggers[i].optionConsequence.Trim());
            }
            assets.Add(asset);
        }
        return assets;
    }

    public static InteractionNodeReward Reward(string line)
    {
        string[] words = line.Trim().Split(' ');
        var reward = new InteractionNodeReward { Type = Enum.Parse<InteractionNodeRewardType>(words[0]) };
        foreach (string word in words.Skip(1))
        {
            if (int.TryParse(word, out int value))
            {
                reward.ValueRange.Add(value);
                reward.Value = reward.ValueRange[0];
            }
            else if (Enum.TryParse(word, out InteractionNodeRewardTarget target))
            {
                reward.Target = target;
            }
            else
            {
                reward.TokenType = reward.ItemRarity = word;
            }
        }
        return reward;
    }

    /// <summary>
    /// A prefab root: active itself, under the inactive holder that outlives scene loads.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        if (!holder)
        {
            holder = new GameObject("Prefabs");
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
        }
        var prefab = new GameObject(name);
        prefab.transform.SetParent(holder.transform);
        return prefab;
    }

    public static Sprite Sprite(string name)
    {
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static AudioClip Clip(string name) => AudioClip.Create(name, 1, 1, 1000, false);

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return Inspector.Deserialize(asset);
    }
}
