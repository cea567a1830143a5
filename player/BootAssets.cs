using System;
using System.Collections.Generic;
using UnityEngine;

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

    private static GameObject holder;

    public BootAssets()
    {
        Inspector.Deserialize(TutorialPrefab.AddComponent<TutorialManager>());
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
        Achievements[(int)AchievementCodes.WinNode01].AchievementTrigger = new AchievementTriggerLevelComplete();
        Achievements[(int)AchievementCodes.LoseNode01].AchievementTrigger = new AchievementTriggerLevelComplete { Victory = false };
        // Boss1 to Boss5 fall in the zones of the list in order, as ZonesManager.UnlockThroughAchievement reads them back.
        AchievementCodes[] bosses = { AchievementCodes.Boss1, AchievementCodes.Boss2, AchievementCodes.Boss3, AchievementCodes.Boss4, AchievementCodes.Boss5 };
        for (int i = 0; i < bosses.Length; i++)
        {
            Achievements[(int)bosses[i]].AchievementTrigger = new AchievementTriggerLevelComplete { BossZone = Zones[i] };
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

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return Inspector.Deserialize(asset);
    }
}
