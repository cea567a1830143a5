/*
 * Defines a wave asset made of enemy clusters, each holding its enemies, its spawn locations and
 * two display flags.
 */
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using DG.Tweening;


using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "New Wave Data", menuName = "Waves/Wave Data", order = 0)]
public class WaveData : ScriptableObject
{
    public List<Cluster> Clusters = new List<Cluster>();
    
    /// <summary>
    /// Counts list entries, so a repeated enemy counts each time; clusters of 3 and 4 enemies give
    /// 7.
    /// </summary>
    public int EnemyCount()
    {
        var total = 0;
        foreach (var cluster in Clusters)
        {
            total += cluster.Enemies.Count;
        }
        return total;
    }
}

[System.Serializable]
 public class Cluster
 {
     public List<Health> Enemies;
     public List<SpawnLocations> SpawnPointID;
     public bool HideSpawn;
     public bool PlusSign;
     /// <summary>
     /// Ensures that clusters created in code start with empty lists rather than null.
     /// </summary>
     public Cluster()
     {
         // Initialize the lists
         SpawnPointID = new List<SpawnLocations>();
         Enemies = new List<Health>();
     }
 }


[System.Serializable]
public struct SpawnLocations
{
    /// <summary>
    /// Data saved under the lowercase field names x and y still loads into X and Y.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("x")] public SpawnX X;
    [UnityEngine.Serialization.FormerlySerializedAs("y")] public SpawnY Y;
    
    public SpawnLocations(SpawnX newX, SpawnY newY)
    {
        X = newX;
        Y = newY;
    }
}
