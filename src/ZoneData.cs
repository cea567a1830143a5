/*
 * An asset that describes one zone: its name, banner, enemies and heroes, the stage data for each
 * stage range, and the zones that open when it is beaten.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Zone", menuName = "King/Zone")]
public class ZoneData : ScriptableObject
{
    public string Name;
    public ZoneId zoneId;
    public Sprite Banner;
    public List<EnemyKeyPair> EnemySheet;
    public List<HeroDataRework> Heroes;
    /// <summary>
    /// ZonesManager.CompleteZone unlocks each zone listed here once this one is beaten.
    /// </summary>
    public List<ZoneData> LockedZones;
    // Running constants
    public string CombatSceneName = "Combat";
    public StageData Stage1;
    public StageData Stage2;
    public StageData Stage3_4;
    public StageData Stage5_6;
    public StageData Stage7_8;
    public StageData Stage9_14;
    public StageData Stage15_20;
    public StageData StageElite;
    public StageData StageElite2;
    public StageData StageElite3;
    public StageData StageBoss;
    public StageData StageEvent;
    public StageData StageEvent2;
    // Editor constants
    [TextArea(1, 20)] public string Description;
    [TextArea(1, 20)] public string Flavor;
    /// <summary>
    /// ZonesManager.GetZoneCrowns gives 2 crowns only when each hero listed here has a crown record
    /// for the zone.
    /// </summary>
    public List<HeroDataRework> BelongingHeroes = new List<HeroDataRework>();
}
