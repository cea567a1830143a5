/*
 * Serializable data holding extra wave assets per difficulty for a zone. GetWaves returns the
 * first list whose difficulty matches, or null when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ZoneExtraWaves
{
    public ZoneId ZoneId;
    public List<DiffExtraWaves> DiffExtraWaves = new();

    public List<TextAsset> GetWaves(CombatDifficulties diff)
    {
        return DiffExtraWaves.Where(x => x.Diff == diff).Select(x => x.Waves).FirstOrDefault();
    }
}

[Serializable]
public class DiffExtraWaves
{
    public CombatDifficulties Diff;
    public List<TextAsset> Waves = new();
}
