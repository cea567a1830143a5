using System.Collections.Generic;
using System.Linq;
using BRAVETOR.Utilities;
using UnityEngine;

/// <summary>
/// Radius searches over the active entities of the battlefield. Team -1 takes every team;
/// otherwise getAllies chooses the entities of that team or those of any other team. Units of type
/// HiddenUnit or NoType are never found, and the party's hero data objects are not combat entities.
/// </summary>
public static class TargetSelectionHelper
{
    /// <summary>
    /// Unless ignoreLOS is set, units outside the main camera's view are out of sight and left out
    /// (with no camera every unit is in sight). The list keeps the scene's order, not the distance
    /// order.
    /// </summary>
    public static bool GetAllUnitsInRadius(Vector3 position, float radius, out List<EntityController> units,
        int team = -1, bool getAllies = false, bool ignoreLOS = false)
    {
        bool checkSight = !ignoreLOS && Camera.main;
        units = Search(position, radius, EntityType.Unit)
            .Where(x => IsOnSide(x, team, getAllies))
            .Where(x => !checkSight || HelperExtras.IsInsideCameraViewport(x.transform.position))
            .ToList();
        return units.Count > 0;
    }

    public static bool GetClosestUnitInRadius(Vector3 position, float radius, out EntityController closestUnit,
        int team = -1, bool getAllies = false)
    {
        closestUnit = Search(position, radius, EntityType.Unit)
            .Where(x => IsOnSide(x, team, getAllies))
            .OrderBy(x => Vector2.Distance(position, x.transform.position))
            .FirstOrDefault();
        return closestUnit != null;
    }

    /// <summary>
    /// Skills (totems, crates, tentacles) are looked up on their own team.
    /// </summary>
    public static bool GetAllSkillsInRadius(Vector3 position, float radius, out List<EntityController> skills,
        int team = -1)
    {
        skills = Search(position, radius, EntityType.Skill)
            .Where(x => IsOnSide(x, team, true))
            .ToList();
        return skills.Count > 0;
    }

    /// <summary>
    /// Every entity whatever its type or team.
    /// </summary>
    public static bool GetAllEntitiesInRadius(Vector3 position, float radius, out List<EntityController> entities)
    {
        entities = Search(position, radius, null).ToList();
        return entities.Count > 0;
    }

    private static IEnumerable<EntityController> Search(Vector3 position, float radius, EntityType? type)
    {
        return Object.FindObjectsOfType<EntityController>()
            .Where(x => x.isActiveAndEnabled && (type == null || x.Type == type))
            .Where(x => !x.GetComponent<HeroDataRework>())
            .Where(x => Vector2.Distance(position, x.transform.position) <= radius);
    }

    private static bool IsOnSide(EntityController entity, int team, bool getAllies)
    {
        return team == -1 || (entity.Team == team) == getAllies;
    }
}
