using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BRAVETOR.Levels
{
    /// <summary>
    /// Persistent run map: keeps the node list of the current act, routes an entered node to its
    /// room, and advances the layer when the room is completed. Saves the map together with
    /// MapGlobalInfo and MythicData under the run key.
    /// </summary>
    public class MapProgress : MonoBehaviour, IWickedSaveable
    {
        private const string MapStructureKey = "mapStructure";

        public static MapProgress Instance;

        /// <summary>
        /// Null until a map is generated; set back to null when a new act or run needs a new map.
        /// </summary>
        public List<MapNodeData> mapStructure;

        /// <summary>
        /// True after the entered room is completed, false again once the shop opens.
        /// </summary>
        public bool Completed;

        /// <summary>
        /// The node being played. Its scene object is gone once the room scene loads, so it is
        /// compared with "is null" and only its fields are read.
        /// </summary>
        private MapNode currentNode;

        private void Awake()
        {
            if (Instance && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void LoadMap(MapGenerator generator)
        {
            if (mapStructure == null || mapStructure.Count == 0)
            {
                mapStructure = generator.NeonGenesisEvangelion(Random.Range(0, int.MaxValue));
                // Saved at once so a reload shows the same map.
                WickedSaveManager.Instance?.SaveAll();
            }

            generator.LoadMap(mapStructure);
        }

        public void PrepareRoomData(MapNode node)
        {
            currentNode = node;
            CombatManager combat = CombatManager.Instance;
            // Loops add half a map per loop, so later loops reach the harder stages.
            int layer = node.Layer + MapGlobalInfo.GetExtraLoopRooms();

            switch (node.Type)
            {
                case NodeTypes.Combat:
                    combat.LoadSpawn(GetCombatDifficulty(layer));
                    LevelLoader.Instance.GoToScene(combat.CombatNameZone);
                    break;
                case NodeTypes.Elite:
                    combat.LoadThemedSpawn(new MapNodeData { Layer = layer, HeroTheme = node.MapNodeData.HeroTheme });
                    LevelLoader.Instance.GoToScene(combat.CombatNameZone);
                    break;
                case NodeTypes.Boss:
                    combat.LoadBossSpawn();
                    LevelLoader.Instance.GoToScene(combat.CombatNameZone);
                    break;
                case NodeTypes.EventNode:
                    combat.LoadSpawn(node.Layer > MapGlobalInfo.MaxLayer / 2 ? CombatDifficulties.Event2 : CombatDifficulties.Event);
                    LevelLoader.Instance.GoToScene(InteractionNodeData.Instance.activeEventScene);
                    break;
                case NodeTypes.Mystery:
                    MapGlobalInfo.nodeInteraction = Interaction.Default;
                    LevelLoader.Instance.GoToScene("InteractionNode");
                    break;
                case NodeTypes.Treasure:
                    MapGlobalInfo.nodeInteraction = Interaction.Treasure;
                    LevelLoader.Instance.GoToScene("InteractionNode");
                    break;
                case NodeTypes.Shop:
                    // A shop node has no room to finish: it completes on entry.
                    CompleteNode();
                    WickedSaveManager.Instance?.SaveAll();
                    LevelLoader.Instance.GoToScene("Shop Rework");
                    break;
            }
        }

        private static CombatDifficulties GetCombatDifficulty(int layer)
        {
            return layer switch
            {
                <= 1 => CombatDifficulties.Normal1,
                2 => CombatDifficulties.Normal2,
                <= 4 => CombatDifficulties.Normal3,
                <= 6 => CombatDifficulties.Normal4,
                <= 8 => CombatDifficulties.Normal5,
                <= 14 => CombatDifficulties.Normal6,
                _ => CombatDifficulties.Normal7,
            };
        }

        /// <summary>
        /// Marks the entered node visited, opens the nodes it connects to, closes the rest of its
        /// layer and moves MapGlobalInfo to its layer. A second call for the same room only sets
        /// Completed.
        /// </summary>
        public void CompleteNode()
        {
            Completed = true;
            if (InteractionNodeData.Instance)
            {
                InteractionNodeData.Instance.CompleteNode();
            }

            if (currentNode is null) return;

            MapNodeData data = currentNode.MapNodeData;
            if (mapStructure != null && data != null)
            {
                foreach (MapNodeData node in mapStructure)
                {
                    if (node.Layer == data.Layer) node.CanEnter = false;
                    if (data.Connections.Contains(node.ID)) node.CanEnter = true;
                }

                data.Visited = true;
            }

            // Reaching the act's last layer clears mapStructure here.
            MapGlobalInfo.ProgressToLayer(currentNode);
            currentNode = null;
        }

        /// <summary>
        /// Drops the map and resets layer progress (not the zone) and the deities, for a new run or
        /// a loop. Loop callers read MapGlobalInfo.currentLoop before calling this.
        /// </summary>
        public void Clear()
        {
            mapStructure = null;
            currentNode = null;
            MapGlobalInfo.ResetLayerProgress();
            MythicData.Reset();
        }

        #region IWickedSaveable
        public string GetKey()
        {
            return "MapProgress";
        }

        public void LegacyLoad()
        {
            FirstLoad();
        }

        public void FirstLoad()
        {
            SlotLoad();
        }

        /// <summary>
        /// Defaults first, since both loaders keep current values for missing keys.
        /// </summary>
        public void SlotLoad()
        {
            JObject data = WickedSaveManager.GetGameModeData(GetKey());
            currentNode = null;
            mapStructure = data.TryGetValue(MapStructureKey, out var map) ? map.ToObject<List<MapNodeData>>() : null;

            MapGlobalInfo.ResetLayerProgress();
            if (data.TryGetValue(MapGlobalInfo.GetSaveKey(), out var mapInfo))
            {
                MapGlobalInfo.LoadSavableData((JObject)mapInfo);
            }

            MythicData.Reset();
            if (data.TryGetValue(MythicData.GetSaveKey(), out var mythic))
            {
                MythicData.LoadSavableData((JObject)mythic);
            }
        }

        private JObject GenerateSaveData()
        {
            JObject data = new JObject
            {
                { MapGlobalInfo.GetSaveKey(), MapGlobalInfo.GetSavableData() },
                { MythicData.GetSaveKey(), MythicData.GetSavableData() },
            };
            if (mapStructure != null)
            {
                data.Add(MapStructureKey, JArray.FromObject(mapStructure));
            }

            return data;
        }

        public JObject GetSavableDataGlobal()
        {
            return null;
        }

        public JObject GetSavableDataGlobalRun()
        {
            return GenerateSaveData();
        }

        public JObject GetSavableDataLocal()
        {
            return null;
        }

        public JObject GetSavableDataLocalRun()
        {
            return GenerateSaveData();
        }
        #endregion
    }
}
