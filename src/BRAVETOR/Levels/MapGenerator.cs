/*
 * Builds a layered node map for a run inside a UI RectTransform and shows it as clickable nodes
 * joined by lines. NeonGenesisEvangelion turns a seed into a list of MapNodeData rows, or returns
 * a fixed layout in tutorial mode. It places the rows from top to bottom, links each row to the
 * one above through RollConnections, and then turns some middle nodes into special types.
 * ResetAndLoadMap clears the old children and lines and passes this generator to
 * MapProgress.Instance.LoadMap. LoadMap(data) spawns a MapNode per entry, wires the connections,
 * marks the reachable paths, draws the lines, and chains the enterable nodes into a
 * keyboard/gamepad navigation ring. The static instance set in Awake and the selectableNodes list
 * filled by LoadMap are shared with DisableBackButton, SelectNode and the continue-button flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BRAVETOR.Levels
{
     public class MapGenerator : MonoBehaviour
    {
        /// <summary>
        /// Enterable, unvisited nodes from the last LoadMap, kept in data order; SelectNode rewires
        /// their navigation.
        /// </summary>
        private List<Selectable> selectableNodes = new List<Selectable>();
        /// <summary>
        /// Horizontal spacing between nodes in a generated row, in anchored units.
        /// </summary>
        private float incrementX = 100;
        /// <summary>
        /// Vertical spacing between rows; stays 60 until NeonGenesisEvangelion recomputes it from
        /// layersPerAct.
        /// </summary>
        private float incrementY = 60;
        private int act = 1;
        private int treasureLayer = 6;
        private int totalLayers = 12;
        public int layersPerAct = 6;
        /// <summary>
        /// Evaluated on every access, so it follows the current game mode rather than the mode seen
        /// in Awake.
        /// </summary>
        private bool isTutorial => WickedSaveManager.CurrentGameMode == "Tutorial";

        [SerializeField] private LineRenderer mapLine;
        [SerializeField] private LineRenderer deactivatedLine;
        [SerializeField] private GameObject markedX;
        [SerializeField] private GameObject actualMark;
        [SerializeField] private MapNode nodePrefab;
        [SerializeField] private GameObject lineContainer;
        [SerializeField] private TMP_Text actTitle;
        [SerializeField] private NavigationManager navigationManager;
        [SerializeField] private Button continueButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Button optionsButton;

        private RectTransform rectTransform;
        public static MapGenerator instance;

        /// <summary>
        /// After Awake this gives 12 outside the tutorial and 4 inside it.
        /// </summary>
        public int QuantityLayers()
        {
            return treasureLayer;
        }

        /// <summary>
        /// Goes through the static instance, so it throws a NullReferenceException if no
        /// MapGenerator has run Awake yet.
        /// </summary>
        public static void DisableBackButton()
        {
            instance.backButton.gameObject.SetActive(false);
        }

        private void Awake()
        {
            instance = this;
            // Clears runtime listeners first so that ConfirmStage is the single runtime handler on
            // the continue button.
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(ConfirmStage);
            rectTransform = GetComponent<RectTransform>();
            if (isTutorial)
            {
                totalLayers = 4;
                treasureLayer = 4;
                layersPerAct = 4;
            }
            else
            {
                totalLayers = 6;
                treasureLayer = 12;
                layersPerAct = 6;
            }
        }

        private IEnumerator Start()
        {
            // Combines the act and loop counters, for example actualAct 2 with currentLoop 1 gives
            // act 3 and the title suffix "III"; values above 10 fall back to digits.
            act = MapGlobalInfo.actualAct + MapGlobalInfo.currentLoop;
            actTitle.text = LeanLocalization.GetTranslationText("ACT") + " ";
            actTitle.text += act switch
            {
                01 => "I",
                02 => "II",
                03 => "III",
                04 => "IV",
                05 => "V",
                06 => "VI",
                07 => "VII",
                08 => "VIII",
                09 => "IX",
                10 => "X",
                _ => act.ToString(),
            };
            // Defers the map load to the next frame instead of building it during Start.
            yield return null;
            ResetAndLoadMap();
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the old nodes still exist while the new
        /// ones are spawned by the LoadMap call.
        /// </summary>
        public void ResetAndLoadMap()
        {
            CleanUpLines();
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            MapProgress.Instance.LoadMap(this);
        }

        /// <summary>
        /// Returns a fixed four-layer, eight-node graph with layers 4 to 1 at y 170, 90, 10 and
        /// -70; each node lists the IDs of the nodes one row above it, and only the bottom row can
        /// be entered.
        /// </summary>
        private List<MapNodeData> TutorialGenesis()
        {
            int currentLayer = layersPerAct;
            int incrementYAxis = 170;
            int stepHeight = 80;
            // FINAL NODE
            MapNodeData finalNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(0, incrementYAxis),
                CanEnter = false,
                Type = NodeTypes.Treasure
            };
            currentLayer--;
            incrementYAxis -= stepHeight;
            // MIDDLE CONNECTION NODES
            MapNodeData midRightNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(90f, incrementYAxis),
                CanEnter = false,
                Connections = new() { finalNode.ID },
                Type = NodeTypes.Combat,
            };
            MapNodeData midLeftNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(-100, incrementYAxis),
                CanEnter = false,
                Connections = new() { finalNode.ID },
                Type = NodeTypes.Elite,
                HeroTheme = "paladin"
            };
            currentLayer--;
            incrementYAxis -= stepHeight;
            // MAIN NODES
            MapNodeData rightLayerNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(110, incrementYAxis),
                CanEnter = false,
                Connections = new() {midLeftNode.ID, midRightNode.ID},
                Type = NodeTypes.Mystery
            };
            MapNodeData leftLayerNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(-90, incrementYAxis),
                CanEnter = false,
                Connections = new() {midLeftNode.ID, midRightNode.ID},
                Type = NodeTypes.Mystery
            };
            currentLayer--;
            incrementYAxis -= stepHeight;
            // INITIAL NODES
            MapNodeData rightInitialNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(120, incrementYAxis),
                CanEnter = true,
                Connections = new() {rightLayerNode.ID},
                Type = NodeTypes.Combat
            };
            MapNodeData centerInitialNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(0, incrementYAxis),
                CanEnter = true,
                Connections = new() {rightLayerNode.ID, leftLayerNode.ID},
                Type = NodeTypes.Combat
            };
            MapNodeData leftInitialNode = new MapNodeData
            {
                Layer = currentLayer,
                Pos = new Vector2(-120, incrementYAxis),
                CanEnter = true,
                Connections = new() {leftLayerNode.ID},
                Type = NodeTypes.Combat
            };
            return new List<MapNodeData>()
            {
                finalNode,
                midLeftNode,
                midRightNode,
                leftLayerNode,
                rightLayerNode,
                leftInitialNode,
                centerInitialNode,
                rightInitialNode
            };
        }
        
        /// <summary>
        /// Seeding Unity's global Random makes a given seed always produce the same rows, types and
        /// links, because every roll below comes from it in a fixed order.
        /// </summary>
        public List<MapNodeData> NeonGenesisEvangelion(int seed)
        {
            if (isTutorial) return TutorialGenesis();
            Random.InitState(seed);
            // Integer division: with layersPerAct 6 this is 400 / 7 = 57, not 57.14.
            incrementY = 400 / (layersPerAct + 1);
            // Elite share is drawn from 0.25–0.4 in act 1 and 0.2–0.3 later, then halved on
            // difficulty 0.
            float elitePercentage = Random.Range(act == 1 ? 0.25f : 0.2f, act == 1 ? 0.4f : 0.3f);
            if (DifficultyManager.Instance.GetDifficulty() == 0) elitePercentage /= 2;
            // This share feeds the Mystery count below; its upper bound is 0.3 in act 1 and about
            // 0.23 in later acts.
            float treasurePercentage = Random.Range(0.1f, 0.3f / (act == 1 ? 1f : 1.3f));
            float eventPercentage = 0.1f;
            float maxOffsetX = incrementX / 5;
            float maxOffsetY = incrementY / 15;
            // With incrementY 57 the map is 5 * 57 + 171 = 456 tall, so the top row sits at 456 /
            // 2 - 70 = 158.
            float height = (layersPerAct - 1) * incrementY + incrementY * 3;
            rectTransform.sizeDelta = new Vector2(0, height);
            List<List<MapNodeData>> layers = new();
            float incrementYAxis = rectTransform.rect.height / 2 - 70;
            MapNodeData.CounterID = 1;
            // Top row: a single node, Shop in act 1 and Boss otherwise, that cannot be entered
            // directly.
            MapNodeData startNode = new MapNodeData
            {
                Pos = new Vector2(0, incrementYAxis),
                CanEnter = false,
                Type = act == 1 ? NodeTypes.Shop : NodeTypes.Boss
            };
            layers.Add(new List<MapNodeData> {startNode});
            List<MapNodeData> previousLayer = layers[0];
            List<MapNodeData> middleNodes = new();
            int qtEncounters = 0;
            int h = 1;
            // Builds the middle rows, h = 1 to layersPerAct - 3, which is three rows for 6; only
            // these rows are eligible for the special-type pass.
            for (; h < layersPerAct - 2; h++)
            {
                // The int overload of Random.Range excludes its max, so this gives 4 when the row
                // matches treasureLayer and 3 to 5 otherwise.
                int quantityOfMaps = h + 1 == treasureLayer
                    ? Random.Range(4, 5)
                    : Random.Range(3, 6);
                qtEncounters += quantityOfMaps;
                List<MapNodeData> newLayer = new List<MapNodeData>();
                incrementYAxis -= incrementY;
                // Centres the row on x = 0, for example 4 nodes give offset 150 and x = -150, -50,
                // 50, 150, each jittered by up to ±20.
                float offset = (quantityOfMaps - 1) * incrementX / 2;
                for (int i = 0; i < quantityOfMaps; i++)
                {
                    int layerToSet = layersPerAct - h;
                    if (isTutorial)
                    {
                        if (layerToSet == 2)
                        {
                            newLayer.Add(new MapNodeData
                            {
                                Pos = new Vector2(i * incrementX - offset + Random.Range(-maxOffsetX, maxOffsetX),
                                    incrementYAxis + Random.Range(-maxOffsetY, maxOffsetY)),
                                CanEnter = h == layersPerAct - 1,
                                Type = NodeTypes.Mystery
                            });
                            continue;
                        }
                        newLayer.Add(new MapNodeData
                        {
                            Pos = new Vector2(i * incrementX - offset + Random.Range(-maxOffsetX, maxOffsetX),
                                incrementYAxis + Random.Range(-maxOffsetY, maxOffsetY)),
                            CanEnter = h == layersPerAct - 1,
                            Type = NodeTypes.Combat
                        });
                        continue;
                    }

                    // The row right under the start becomes Mystery in act 2 when difficulty is
                    // not 0; every other middle node starts as Combat.
                    newLayer.Add(new MapNodeData
                    {
                        Pos = new Vector2(i * incrementX - offset + Random.Range(-maxOffsetX, maxOffsetX),
                            incrementYAxis + Random.Range(-maxOffsetY, maxOffsetY)),
                        Type = act == 2 && h <= 1 &&
                               DifficultyManager.Instance.GetDifficulty() != 0
                            ? NodeTypes.Mystery
                            : NodeTypes.Combat
                    });
                }
                
                // Links are stored on the lower node as IDs of nodes in the row above.
                RollConnections(previousLayer, newLayer);
                previousLayer = newLayer;
                middleNodes.AddRange(newLayer);
                layers.Add(newLayer);
            }
            // Counts are truncated, for example 12 middle nodes with shares 0.3, 0.2 and 0.1 give
            // 3 elites, 2 mysteries and 1 event node.
            int words = (int)(qtEncounters*elitePercentage);
            int wordstwo = (int)(qtEncounters*treasurePercentage);
            int wordsthree = InteractionNodeData.Instance.activateEventNode || DifficultyManager.GetModifierStatus(DifficultyModifierOptions.HalloweenEvent) ? (int)(qtEncounters*eventPercentage) : 0;
            int isActTwo = act == 2 ? 1 : 0;
            if (!isTutorial)
            {
                // Each pass picks a random middle node and removes it after setting its type. A
                // node that matches no remaining branch is still removed, so the list always
                // shrinks and the loop ends.
                while (words + wordstwo + wordsthree + isActTwo > 0 && middleNodes.Count > 0)
                {
                    MapNodeData layerData = middleNodes[Random.Range(0, middleNodes.Count)];
                    if (layerData.Type != NodeTypes.Treasure)
                    {
                        // In act 2 one Treasure node is placed first, or forced onto the last
                        // remaining node.
                        if (isActTwo > 0 && (layerData.Layer > layersPerAct - 5 || middleNodes.Count == 1))
                        {
                            layerData.Type = NodeTypes.Treasure;
                            isActTwo--;
                        }
                        else if (words > 0)
                        {
                            layerData.Type = NodeTypes.Elite;
                            words--;
                        }
                        else if (wordstwo > 0)
                        {
                            layerData.Type = NodeTypes.Mystery;
                            wordstwo--;
                        }
                        else if (wordsthree > 0)
                        {
                            layerData.Type = NodeTypes.EventNode;
                            wordsthree--;
                        }

                        middleNodes.Remove(layerData);
                    }
                }
            }

            // Resets every middle node that was not picked to Combat, which also overrides the
            // act-2 Mystery row for those nodes.
            middleNodes.ForEach(node => node.Type = NodeTypes.Combat);

            // Continues h from where the first loop stopped, so rows h = 4 and 5 are added for 6.
            // These rows are added after the special-type pass and keep their types.
            for (; h < layersPerAct; h++)
            {
                int quantityOfMaps = Random.Range(3, 6);
                List<MapNodeData> newLayer = new List<MapNodeData>();
                incrementYAxis -= incrementY;
                float offset = (quantityOfMaps - 1) * incrementX / 2;
                for (int i = 0; i < quantityOfMaps; i++)
                {
                    int layerToSet = layersPerAct - h;
                    if (isTutorial)
                    {
                        if (layerToSet == 2)
                        {
                            newLayer.Add(new MapNodeData
                            {
                                Pos = new Vector2(i * incrementX - offset + Random.Range(-maxOffsetX, maxOffsetX),
                                    incrementYAxis + Random.Range(-maxOffsetY, maxOffsetY)),
                                CanEnter = h == layersPerAct - 1,
                                Type = NodeTypes.Mystery
                            });
                            continue;
                        }
                        newLayer.Add(new MapNodeData
                        {
                            Pos = new Vector2(i * incrementX - offset + Random.Range(-maxOffsetX, maxOffsetX),
                                incrementYAxis + Random.Range(-maxOffsetY, maxOffsetY)),
                            CanEnter = h == layersPerAct - 1,
                            Type = NodeTypes.Combat
                        });
                        continue;
                    }

                    newLayer.Add(new MapNodeData
                    {
                        Pos = new Vector2(i * incrementX - offset + Random.Range(-maxOffsetX, maxOffsetX),
                            incrementYAxis + Random.Range(-maxOffsetY, maxOffsetY)),
                        CanEnter = h == layersPerAct - 1,
                        Type = !InteractionNodeData.Instance.forceStartWithInteractions
                            ? act == 1 || DifficultyManager.Instance.GetDifficulty() == 0
                                ? NodeTypes.Combat
                                : NodeTypes.Mystery
                            : NodeTypes.EventNode
                    });
                }

                RollConnections(previousLayer, newLayer);
                previousLayer = newLayer;
                layers.Add(newLayer);
            }

            // Rows are numbered from the top down. With layersPerAct 6 they get 6 to 1 in act 1
            // and 12 to 7 in later acts, so the entry row is layer 1 or 7, the values LoadMap
            // tests.
            int currentLayerForSlot = act == 1 ? layersPerAct : 12;
            List<MapNodeData> listToShuffle = new();
            var heroPool = HeroDataManager.GenerateRunHeroPool();
            List<string> remainingHeroPool = new();
            foreach (var layer in layers)
            {
                foreach (var slot in layer)
                {
                    slot.Layer = currentLayerForSlot;
                    listToShuffle.Add(slot);
                    if (slot.Type == NodeTypes.Elite)
                    {
                        // Hero themes are drawn without repeats until the pool is used up, then
                        // the pool is refilled from the full run pool.
                        if (remainingHeroPool.IsEmpty()) remainingHeroPool = new(heroPool);
                        slot.HeroTheme = remainingHeroPool.Random();
                        remainingHeroPool.Remove(slot.HeroTheme);
                    }
                }

                currentLayerForSlot--;
            }
            return listToShuffle;
        }

        public void LoadMap(List<MapNodeData> data)
        {
            CleanUpLines();
            // Sizes the map from totalLayers with the current incrementY, which is still 60 unless
            // generation ran on this instance.
            rectTransform.sizeDelta = new Vector2(0, (totalLayers - 1) * incrementY + incrementY * 3);
            int stoppedMap = int.MinValue;
            float mapPosition = float.MinValue;
            List<(MapNode, List<int>)> spawnedMaps = new();
            selectableNodes.Clear();
            // Current-node marks spawned below are reparented to the root, so clearing this
            // object's children does not remove them; this tag sweep removes every object tagged
            // Marker instead.
            foreach (var marker in GameObject.FindGameObjectsWithTag("Marker"))
            {
                Destroy(marker);
            }

            foreach (MapNodeData map in data)
            {
                if (map.Visited)
                {
                    if (map.Layer > stoppedMap)
                    {
                        stoppedMap = map.Layer;
                    }
                }

                var spawnedMap = Instantiate(nodePrefab, transform);
                spawnedMap.LoadSaveData(map);
                spawnedMaps.Add((spawnedMap, map.Connections));
                if (spawnedMap.Visited)
                {
                    Instantiate(markedX, spawnedMap.transform);
                    if (mapPosition <= float.MinValue)
                    {
                        mapPosition = spawnedMap.RectTransform.anchoredPosition.y;
                    }
                }

                // Enterable, unvisited nodes become navigation targets and get a current-position
                // mark.
                if (spawnedMap.CanEnter && spawnedMap.Visited == false)
                {
                    selectableNodes.Add(spawnedMap.GetComponent<Selectable>());
                    Instantiate(actualMark, spawnedMap.transform).transform.SetParent(gameObject.transform.root);
                }
            }

            // Away from layer 0, only enterable, unvisited nodes stay visually active.
            if (MapGlobalInfo.actualLayer != 0)
            {
                foreach (var aux in spawnedMaps)
                {
                    var node = aux.Item1;
                    bool canEnter = node.CanEnter && node.Visited == false;
                    node.isVisualActive = canEnter;
                }
            }


            foreach ((MapNode, List<int>) SO_Id in spawnedMaps)
            {
                MapNode originalID = SO_Id.Item1;
                foreach (int connectionId in SO_Id.Item2)
                {
                    // Resolves each stored ID to the spawned node with that ID.
                    originalID.Connect(spawnedMaps.Find(map => map.Item1.ID == connectionId).Item1);
                }
            }

            // Reachability is rebuilt from scratch on each load before being propagated.
            foreach ((MapNode, List<int>) spawnedMap in spawnedMaps)
            {
                spawnedMap.Item1.Reachable = false;
            }


            // Reachability starts from visited nodes and entry-row nodes, layers 1 and 7, and
            // spreads to their neighbours under the condition below.
            foreach ((MapNode, List<int>) OgID in spawnedMaps)
            {
                MapNode spawnedMap = OgID.Item1;
                if (spawnedMap.Visited || spawnedMap.Layer == 1 || spawnedMap.Layer == 7)
                {
                    foreach (MapNode node in spawnedMap.ConnectedNodes)
                    {
                        if (node.CanEnter && !node.Visited
                            || (node.Layer == 1 || node.Layer == 7)
                            || spawnedMap.CanEnter)
                        {
                            SetNodeConnectionsAsReachable(node);
                        }
                    }
                }
            }
            

            foreach ((MapNode, List<int>) add in spawnedMaps)
            {
                MapNode ogAdd = add.Item1;
                foreach (MapNode connectedNode in ogAdd.ConnectedNodes)
                {
                    // A line is drawn active when its source is reachable or is an enterable
                    // entry-row node; otherwise it uses the deactivated style.
                    LineRenderer lineRenderer = ogAdd.Reachable ||
                                                ((ogAdd.Layer == 1 ||
                                                  ogAdd.Layer == 7) &&
                                                 ogAdd.CanEnter) ? mapLine : deactivatedLine;
                    CreateLineConnection(ogAdd, connectedNode, lineRenderer);
                }
            }

            if (selectableNodes.IsEmpty()) return;
            bool isBackButtonActive = backButton.isActiveAndEnabled;
            // Despite the name, lastNode is the first selectable. Together with the loop,
            // left/right links form a ring, for example A, B, C give A↔B↔C, with C right→A and A
            // left→C.
            var lastNode = selectableNodes[0];
            var previousNode = lastNode;
            for (int i = 1, nodesLength = selectableNodes.Count; i < nodesLength; i++)
            {
                var selectable = selectableNodes[i];
                var navigation = selectable.navigation;
                navigation.selectOnLeft = previousNode;
                navigation.selectOnUp = optionsButton;
                // Down goes to the back button while it is visible, otherwise to continue.
                navigation.selectOnDown = isBackButtonActive ? backButton : continueButton;
                selectable.navigation = navigation;
                navigation = previousNode.navigation;
                navigation.selectOnRight = selectable;
                previousNode.navigation = navigation;
                previousNode = selectable;
            }

            lastNode.gameObject.AddComponent<FirstSelect>();
            var lastNodeNavigation = lastNode.navigation;
            lastNodeNavigation.selectOnLeft = previousNode;
            lastNodeNavigation.selectOnUp = optionsButton;
            lastNodeNavigation.selectOnDown = isBackButtonActive ? backButton : continueButton;
            lastNode.navigation = lastNodeNavigation;

            var previousNodeNavigation = previousNode.navigation;
            previousNodeNavigation.selectOnRight = lastNode;
            previousNode.navigation = previousNodeNavigation;

            var optionsTempNav = optionsButton.navigation;
            optionsTempNav.selectOnDown = lastNode;
            optionsButton.navigation = optionsTempNav;

            var continueTempNav = continueButton.navigation;
            // After the loop previousNode is the final selectable, so moving up from continue
            // lands on the last node in the ring.
            continueTempNav.selectOnUp = previousNode;
            continueButton.navigation = continueTempNav;

            if (isBackButtonActive)
            {
                var backTemp = backButton.navigation;
                backTemp.selectOnUp = lastNode;
                backButton.navigation = backTemp;
            }

            StartCoroutine(SelectFirstNode(selectableNodes));
            navigationManager.initialSelectedButton = lastNode.gameObject;

            // Gives the navigation manager the nodes plus the back and continue buttons.
            navigationManager.AllSelectableObjects = new List<Selectable>(selectableNodes) { backButton, continueButton};
        }

        public IEnumerator SelectFirstNode(List<Selectable> selectableNodes)
        {
            // Waits for the end of the frame so node positions are settled before comparing them.
            yield return new WaitForEndOfFrame();
            // Picks the node with the lowest world y, breaking ties by lowest x; this can differ
            // from lastNode, which follows data order.
            var selectableNode = selectableNodes
                .OrderBy(n => n.transform.position.y)
                .ThenBy(n => n.transform.position.x)
                .First();
            EventSystem.current.SetSelectedGameObject(selectableNode.gameObject);
        }

        /// <summary>
        /// Marks a node reachable and walks up the map through connected nodes with a higher Layer.
        /// </summary>
        private void SetNodeConnectionsAsReachable(MapNode _node)
        {
            //Avoids recursion looping
            if (_node.Reachable) return;
            
            _node.Reachable = true;
            _node.renderer.color = _node.eliteHeroIcon.color = _node.eliteBg.color = Color.white;
            _node.isVisualActive = true;
            foreach (MapNode connectedNode in _node.ConnectedNodes.Where(c => _node.Layer < c.Layer))
            {
                SetNodeConnectionsAsReachable(connectedNode);
            }
        }

        /// <summary>
        /// Every new node links to its nearest old node, and every old node left unlinked is then
        /// linked from its nearest new node, so both rows have no orphans. After that, each old
        /// node has a 20% chance of one extra link.
        /// </summary>
        private void RollConnections(List<MapNodeData> oldNodes, List<MapNodeData> newNodes)
        {
            var remainingNodes = new HashSet<MapNodeData>(oldNodes);
            foreach (var newNode in newNodes)
            {
                var closestNode = oldNodes.OrderBy(n => Vector2.Distance(newNode.Pos, n.Pos)).FirstOrDefault();
                // Skips when oldNodes is empty and there is nothing to link to.
                if (closestNode == null) continue;
                remainingNodes.Remove(closestNode);
                SetConnection(newNode, closestNode);
            }

            foreach (var oldNode in remainingNodes)
            {
                var closestNode = newNodes.OrderBy(n => Vector2.Distance(oldNode.Pos, n.Pos)).FirstOrDefault();
                SetConnection(closestNode, oldNode);
            }

            // The extra link goes to the nearest new node not already linked to this old node.
            foreach (var oldNode in oldNodes.Where(_ => Random.value <= 0.2f))
            {
                var closestNode = newNodes
                    .Where(n => n.Connections.All(c => c != oldNode.ID))
                    .OrderBy(n => Vector2.Distance(oldNode.Pos, n.Pos))
                    .FirstOrDefault();
                if (closestNode == null) continue;
                int closestIndex = newNodes.IndexOf(closestNode);
                var closestIndexPrevious = closestIndex > 0 ? newNodes[closestIndex - 1] : null;
                var closestIndexNext = closestIndex + 1 < newNodes.Count ? newNodes[closestIndex + 1] : null;
                int oldIndex = oldNodes.IndexOf(oldNode);
                var oldIndexPrevious = oldIndex > 0 ? oldNodes[oldIndex - 1] : null;
                var oldIndexNext = oldIndex + 1 < oldNodes.Count ? oldNodes[oldIndex + 1] : null;
                // Rows are built in ascending x order, and the jitter of ±20 is smaller than the
                // spacing of 100. So if new[k-1] already links to old[j+1], adding new[k]→old[j]
                // would make the lines cross; the extra link is skipped. The next check covers the
                // mirror case.
                if (closestIndexPrevious != null && oldIndexNext != null &&
                    closestIndexPrevious.Connections.Contains(oldIndexNext.ID)) continue;
                if (closestIndexNext != null && oldIndexPrevious != null &&
                    closestIndexNext.Connections.Contains(oldIndexPrevious.ID)) continue;
                SetConnection(closestNode, oldNode);
            }
        }

        private void SetConnection(MapNodeData nodeA, MapNodeData nodeB)
        {
            // Keeps each ID at most once per node, so repeated rolls never duplicate a line.
            if (!nodeA.Connections.Contains(nodeB.ID))
            {
                nodeA.Connections.Add(nodeB.ID);
            }
        }

        private void CleanUpLines()
        {
            foreach (Transform child in lineContainer.transform)
            {
                Destroy(child.gameObject);
            }
        }

        private void CreateLineConnection(MapNode nodeA, MapNode nodeB, LineRenderer _line)
        {
            // Spawns the line at the container origin so that it is destroyed by CleanUpLines.
            var line = Instantiate(_line, Vector3.zero, Quaternion.identity, lineContainer.transform);

            line.SetPositions(new[]
            {
                nodeA.transform.localPosition,
                nodeB.transform.localPosition,
            });
            // Puts the line back at the container's local origin while keeping its z, so the
            // node-based points are not offset.
            line.transform.localPosition =
                new Vector3(0, 0, line.transform.position.z);
        }

        private MapNode InstantiateNode(Vector2 pos)
        {
            // Parents the node under the map and places it at the given anchored position.
            var node = Instantiate(nodePrefab, transform);
            node.GetComponent<RectTransform>().anchoredPosition = pos;

            return node;
        }
        
        /// <summary>
        /// Runs as the continue button's click handler; nothing happens when no node is selected.
        /// </summary>
        public void ConfirmStage()
        {
            if (MapNode.CurrentSelected != null)
                MapNode.CurrentSelected.StageEnter();
        }

        /// <summary>
        /// After a node is picked, focus moves to continue, which is enabled and made fully
        /// visible, and every node's down now leads to continue even if the back button was the
        /// target before.
        /// </summary>
        public void SelectNode()
        {
            EventSystem.current.SetSelectedGameObject(continueButton.gameObject);
            continueButton.enabled = true;
            continueButton.GetComponent<CanvasGroup>().alpha = 1;
            foreach (var selectableNode in selectableNodes)
            {
                var nodeNavigation = selectableNode.navigation;
                nodeNavigation.selectOnDown = continueButton;
                selectableNode.navigation = nodeNavigation;
            }
        }

        private bool continueFlag;
        public void ContinueWithNode()
        {
            // The flag is never reset in this class, so the continue click fires at most once per
            // MapGenerator instance.
            if (continueFlag) return;
            continueFlag = true;
            continueButton.onClick.Invoke();
        }
    }
}
