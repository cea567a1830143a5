/*
 * Serializable data types for stages: enemy prefabs with their sheet keys, stage wave lists,
 * per-hero themed stages, and the parsed waves of a fight. StageSpawnInfo holds lists of clusters
 * per wave and, when empty, fills them by parsing DebugList through the CombatManager instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class EnemyKeyPair
{
    /// <summary>
    /// FormerlySerializedAs keeps data that was saved under the older lowercase field names.
    /// </summary>
    [FormerlySerializedAs("enemy")] public Health Enemy;
    [FormerlySerializedAs("keys")] public List<string> Keys;
}

[System.Serializable]
public class Stage
{
    [FormerlySerializedAs("forcedWavesStart")]
    public List<TextAsset> ForcedWavesStart = new List<TextAsset>();

    [FormerlySerializedAs("goldReward")] public int GoldReward;

    [FormerlySerializedAs("randomWavesCount")]
    public int RandomWavesCount;

    [FormerlySerializedAs("randomWaves")] public List<TextAsset> RandomWaves = new List<TextAsset>();

    [FormerlySerializedAs("forcedWavesEnd")]
    public List<TextAsset> ForcedWavesEnd = new List<TextAsset>();

    /// <summary>
    /// Returns the forced start waves, then RandomWavesCount random picks, then the forced end
    /// waves.
    /// </summary>
    public List<TextAsset> GetStageConfiguration()
    {
        var returnArray = new List<TextAsset>();
        returnArray.AddRange(ForcedWavesStart);

        for (var i = 0; i < RandomWavesCount; i++)
        {
            // Picks are made with replacement, so one wave can appear more than once. The integer
            // Random.Range excludes its upper bound, keeping the index below Count.
            var returnText = RandomWaves[Random.Range(0, RandomWaves.Count)];
            returnArray.Add(returnText);
        }

        returnArray.AddRange(ForcedWavesEnd);
        return returnArray;
    }
}

[System.Serializable]
public class EliteHeroInfo
{
    public string heroID = "ChangeMe";
    public List<StageData> stages = new List<StageData>();
    public List<TextAsset> StandardCombatWaves = new List<TextAsset>();
}

[System.Serializable]
public class StageSpawnInfo
{
    [FormerlySerializedAs("debugList")] public List<TextAsset> DebugList;

    public List<List<Cluster>> Waves = new List<List<Cluster>>();

    public List<List<Cluster>> GetWaves()
    {
        // Parses the debug assets only when nothing has been loaded, which requires a
        // CombatManager with built dictionaries.
        if (Waves.Count == 0) ReadDebug();
        return Waves;
    }

    private void ReadDebug()
    {
        var combatInstance = CombatManager.GetInstance();

        // Each debug asset is parsed as a non-event wave, with no theme hero.
        foreach (var waveInfo in DebugList) Waves.Add(combatInstance.ReadStageText(waveInfo, false));
    }
}
