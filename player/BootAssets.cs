using System;
using System.Collections.Generic;
using System.Linq;
using Data;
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
    public readonly List<DuelVariantCard> DuelVariants = new List<DuelVariantCard>();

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
            Synergies.Add(synergy);
        }

        // The king and the first twelve heroes of the code's default order: the run pool needs twelve.
        for (int i = 0; i < 13; i++)
        {
            HeroDataRework hero = Hero(HeroDataManager.HeroIDOrder[i], Synergies[i % 11], Synergies[11 + i % 2]);
            if (i > 0)
            {
                DefaultHeroes.Add(hero);
            }
        }

        // One skin per hero; the king has the four the code names by index (2: just-king reward, 1 and 3: events).
        foreach (HeroDataRework hero in Heroes)
        {
            var skins = new List<SkinData>();
            for (int i = 0; i < (hero.ID == "king" ? 4 : 1); i++)
            {
                SkinData skin = Asset<SkinData>(hero.ID + " skin " + i);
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

        // The sounds: one clip for each sound type. The achievement popup. The profile's first icon and border.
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
        foreach (List<IconData> icons in new[] { Icons, Borders })
        {
            IconData icon = Asset<IconData>(icons == Icons ? "Icon" : "Border");
            icon.Image = Sprite(icon.name);
            icons.Add(icon);
        }

        // The duels: the week variants, each with the object its fights show; each hero's duel unit; each zone's creeps
        // for the Nana rounds, by the keys the duel spawner reads (minion, ranged, caster, tank).
        for (int i = 0; i < 2; i++)
        {
            DuelVariantCard variant = Asset<DuelVariantCard>("Variant " + i);
            variant.Icon = Sprite(variant.name);
            variant.VariantObject = Prefab("Variant Object " + i);
            DuelVariants.Add(variant);
        }
        foreach (HeroDataRework hero in Heroes)
        {
            hero.DuelPrefab = DuelUnit(hero.ID + " (Duel)");
            hero.DuelPrefab.gameObject.AddComponent<SkinController>().HeroSkinID = hero.ID;
        }
        foreach (ZoneData zone in Zones.Append(EventZone))
        {
            foreach (string key in new[] { "mn", "rn", "cn", "tn" })
            {
                zone.EnemySheet.Add(new EnemyKeyPair { Enemy = DuelUnit(zone.Name + " " + key).GetComponent<Health>(), Keys = new List<string> { key } });
            }
        }
    }

    /// <summary>
    /// An achievement trigger with no progress logic of its own.
    /// </summary>
    [Serializable]
    public sealed class Trigger : AchievementTriggerBase
    {
    }

    /// <summary>
    /// A hero prefab with its unit components, id, name and two synergies, added to Heroes.
    /// </summary>
    public HeroDataRework Hero(string id, SynergyData first, SynergyData second)
    {
        GameObject go = Prefab(id);
        go.AddComponent<EntityController>().Tags.Add("hero");
        Inspector.Deserialize(go.AddComponent<AttributeController>());
        go.AddComponent<SkinController>().HeroSkinID = id;
        Inspector.Deserialize(go.AddComponent<TooltipAttributeOperator>());
        HeroDataRework hero = Inspector.Deserialize(go.AddComponent<HeroDataRework>());
        hero.ID = id;
        hero.Name = id;
        hero.HeroSynergies = new List<SynergyData> { first, second };
        Heroes.Add(hero);
        return hero;
    }

    /// <summary>
    /// A duel fighter (a hero's duel unit, a zone's creep): identity, stats, looks and health.
    /// </summary>
    private static EntityController DuelUnit(string name)
    {
        GameObject unit = Prefab(name);
        EntityController entity = unit.AddComponent<EntityController>();
        Inspector.Deserialize(unit.AddComponent<AttributeController>())
            .Set("startingKeyValues", new List<AttKeyValue> { new AttKeyValue { Key = "hp", Value = new AttributeValue(50) } });
        var looks = Inspector.Deserialize(unit.AddComponent<GraphicsContainer>()).Set("graphics", Boot.Child(unit, "Graphics").transform);
        looks.BodySpriteRenderer = Boot.Child(unit, "Body").AddComponent<SpriteRenderer>();
        looks.handSpriteRenderer = Boot.Child(unit, "Hand").AddComponent<SpriteRenderer>();
        looks.WeaponSpriteRenderer = Boot.Child(unit, "Weapon").AddComponent<SpriteRenderer>();
        Inspector.Deserialize(unit.AddComponent<Health>());
        return entity;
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
