/*
 * Keeps the map run's progress as static state: current layer, act, loop count, node type, node
 * interaction and zone. ProgressToLayer and PrepareLoop advance it, and ResetLayerProgress rewinds
 * the counters. GetSavableData and LoadSavableData convert it to and from a JObject under matching
 * key names. Helper methods derive the gameplay tier and the layer checks from this state.
 */
using Newtonsoft.Json.Linq;
using System;
using BRAVETOR.Levels;
using UnityEngine;

public static class MapGlobalInfo
{

    #region Layers
    /// <summary>
    /// Tier thresholds read by GetCurrentTier: layers 0-2 give Tier1, 3-5 Tier2, 6-8 Tier3, and 9
    /// upward Tier4.
    /// </summary>
    private const int LayerTier2 = 3;
    private const int LayerTier3 = 6;
    private const int LayerTier4 = 9;
    /// <summary>
    /// Half of MaxLayer, layer 6, is the act boundary used by ProgressToLayer, PrepareLoop and
    /// IsFirstLayerOfAct2.
    /// </summary>
    public const int MaxLayer = 12;
    public const int TutorialMaxLayer = 4;
    public static int actualLayer { get; private set; } = 0;
    #endregion

    #region Act
    public static int actualAct { get; private set; } = 1;
    public static int currentLoop = 0;
    #endregion

    #region Node
    public static Interaction nodeInteraction = Interaction.Default;
    public static NodeTypes actualNode = NodeTypes.Combat;
    #endregion

    #region Zones
    public static ZoneId zone = ZoneId.Noone;
    #endregion

    public static int GetCurrentLayer() => actualLayer;

    /// <summary>
    /// Returns the bonus rooms earned for the accumulated loops
    /// </summary>
    public static int GetExtraLoopRooms() => GetExtraLoopRooms(currentLoop);

    /// <summary>
    /// Returns the number of rooms that where done on the given loop.
    /// </summary>
    public static int GetExtraLoopRooms(int consideredLoop)
    {
        // Each loop counts as half a map: loop 2 gives (12 / 2) * 2 = 12 rooms.
        return (MaxLayer / 2) * consideredLoop;
    }

    /// <summary>
    /// Returns if it is not the first loop
    /// </summary>
    public static bool IsLoop() => currentLoop != 0;
    public static bool IsFirstAct() => actualAct == 1;

    public static bool IsLayer0() => actualLayer == 0;

    /// <summary>
    /// Checks if the current layer is the last layer; The Zone Boss
    /// </summary>
    public static bool IsLayerLast() => IsLayerLast(0);

    /// <summary>
    /// Checks if the current layer is the last - negativeBackwards layer
    /// </summary>
    public static bool IsLayerLast(int negativeBackwards) => actualLayer == MaxLayer - negativeBackwards;

    public static GameplayTier GetCurrentTier()
    {
        int layer = actualLayer;

        // Arms are checked from the highest threshold down, so layer 7 fails >= 9 and lands on
        // Tier3. Tier5 is never returned here.
        return layer switch
        {
            >= LayerTier4 => GameplayTier.Tier4,
            >= LayerTier3 => GameplayTier.Tier3,
            >= LayerTier2 => GameplayTier.Tier2,
            _ => GameplayTier.Tier1,
        };
    }


    /// <summary>
    /// Zone, node type and node interaction are left as they are.
    /// </summary>
    public static void ResetLayerProgress()
    {
        actualLayer = 0;
        actualAct = 1;
        currentLoop = 0;
    }

    public static void ProgressToLayer(MapNode node)
    {
        actualLayer = node.Layer;
        actualNode = node.Type;

        // Entering a node on layer 6 increments the act and clears MapProgress's map structure. In
        // the Dreek zone the next Dreek setup also runs.
        if (actualLayer == MaxLayer / 2)
        {
            actualAct++;

            MapProgress.Instance.mapStructure = null;

            if (zone == ZoneId.Dreek)
                DreekProgressController.SetUpNext();
        }
    }


    /// <summary>
    /// Aumenta um loop: Sobe de ato e mapeia o novo bioma.
    /// </summary>
    public static void PrepareLoop() => PrepareLoop(currentLoop + 1);

    /// <summary>
    /// Faz ações relacionadas a avançar para o próximo loop do mapa
    /// </summary>
    public static void PrepareLoop(int nextLoop)
    {
        // A new loop jumps straight to act 2, layer 6, setting the act directly instead of going
        // through ProgressToLayer's increment.
        actualAct = 2;
        actualLayer = MaxLayer / 2;
        Debug.Log($"pre currentLoop {currentLoop}");
        currentLoop = nextLoop;
        Debug.Log($"post currentLoop {currentLoop}");
        FunStuffProgression.ReplaceIfBigger(FunStuffCounterTypes.HighestLoop, nextLoop);
        XmasPermanence.HasSlept = false;
        // Zones cycle Forest, Frost, Deep, Koiland, Dreek and back to Forest; any other value,
        // such as Noone, starts at Forest.
        zone = zone switch
        {
            ZoneId.Forest => ZoneId.Frost,
            ZoneId.Frost => ZoneId.Deep,
            ZoneId.Deep => ZoneId.Koiland,
            ZoneId.Koiland => ZoneId.Dreek,
            ZoneId.Dreek => ZoneId.Forest,
            _ => ZoneId.Forest,
        };

        // The Dreek setup runs after the zone has changed and before ZonesManager is given the new
        // zone.
        if (zone == ZoneId.Dreek) DreekProgressController.SetUpNext();

        ZonesManager.Instance.SetLoopZone(zone);
    }

    #region Savable data

    //se mexer nessa merda, lembrar de mudar em GetSavableData
    public static string GetSaveKey()
    {
        return "MapGlobalInfo";
    }
    public static void LoadSavableData(JObject data)
    {
        bool done = false;
        JToken token;
        // Every key is optional: a missing key leaves the current static value untouched, so
        // loading a partial object keeps earlier progress.
        if (data.TryGetValue("actualLayer", out token))
        {
            MapGlobalInfo.actualLayer = (int)token;
            if (done) Debug.Log("MapGlobalInfo actualLayer: " + MapGlobalInfo.actualLayer);
        }
        if (data.TryGetValue("actualAct", out token))
        {
            MapGlobalInfo.actualAct = (int)token;
            if (done) Debug.Log("MapGlobalInfo actualAct: " + MapGlobalInfo.actualAct);
        }
        if (data.TryGetValue("nodeInteraction", out token))
        {
            MapGlobalInfo.nodeInteraction = token.ToObject<Interaction>();
            if (done) Debug.Log("MapGlobalInfo nodeInteraction: " + MapGlobalInfo.nodeInteraction);
        }
        if (data.TryGetValue("actualNode", out token))
        {
            MapGlobalInfo.actualNode = token.ToObject<NodeTypes>();
            if (done) Debug.Log("MapGlobalInfo actualNode: " + MapGlobalInfo.actualNode);
        }
        if (data.TryGetValue("zone", out token))
        {
            MapGlobalInfo.zone = token.ToObject<ZoneId>();
            if (done) Debug.Log("MapGlobalInfo zone: " + MapGlobalInfo.zone);
        }
        if (data.TryGetValue("currentLoop", out token))
        {
            MapGlobalInfo.currentLoop = (int)token;
        }
    }


    public static JObject GetSavableData()
    {
        JObject data = new JObject();

        data.Add("actualLayer", MapGlobalInfo.actualLayer);
        data.Add("actualAct", MapGlobalInfo.actualAct);
        data.Add("nodeInteraction", JToken.FromObject(MapGlobalInfo.nodeInteraction));
        data.Add("actualNode", JToken.FromObject(MapGlobalInfo.actualNode));
        data.Add("zone", JToken.FromObject(MapGlobalInfo.zone));
        data.Add("currentLoop", MapGlobalInfo.currentLoop);

        return data;
    }



    #endregion


    /// <summary>
    /// True only on the first pass through the map. Later loops also sit on layer 6 after
    /// PrepareLoop, but their currentLoop is nonzero.
    /// </summary>
    public static bool IsFirstLayerOfAct2() => currentLoop == 0 && actualLayer == MaxLayer / 2;


    /// <summary>
    /// Checks if the current layer is the one right before the boss
    /// </summary>
    public static bool LastNodeBeforeBoss() => actualLayer == MaxLayer - 1;

    public enum GameplayTier
    {
        Tier1,
        Tier2,
        Tier3,
        Tier4,
        Tier5
    }

}
