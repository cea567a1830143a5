using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One stage's wave texts: forced start waves, a pool drawn from RandomWavesCount times, and forced
/// end waves.
/// </summary>
public class StageData : ScriptableObject
{
    public List<TextAsset> ForcedWavesStart = new List<TextAsset>();
    public int RandomWavesCount;
    public List<TextAsset> RandomWaves = new List<TextAsset>();
    public List<TextAsset> ForcedWavesEnd = new List<TextAsset>();

    /// <summary>
    /// Random waves are drawn with replacement here, so one may repeat.
    /// </summary>
    public List<TextAsset> GetStageConfiguration()
    {
        var randomWaves = Enumerable.Range(0, RandomWavesCount).Select(_ => RandomWaves[Random.Range(0, RandomWaves.Count)]);
        return ForcedWavesStart.Concat(randomWaves).Concat(ForcedWavesEnd).ToList();
    }
}
