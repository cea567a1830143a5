/*
 * Keeps a single persistent pool of interaction nodes and hands them out one at a time.
 * GetRandomNodeInteraction filters the pool by the current zone and refills it from nodeDataRework
 * when nothing fits. It then picks a node, removes it from the pool and holds it as currentNode
 * until CompleteNode clears it. The pool and current node are saved by name and read back in
 * SlotLoad. Restored names go into savedNodesToPick and reach the live pool only when
 * LoadNodesToPick is called. The two string helpers are also used by the node and trigger text
 * parsers.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

#endregion

public class InteractionNodeData : MonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Authored node assets: every refill copies from this list, and saved names are matched
    /// against it.
    /// </summary>
    [SerializeField] private List<InteractionNodeDataRework> nodeDataRework = new List<InteractionNodeDataRework>();
    /// <summary>
    /// Filled by LoadInteractions with one parsed child object per text file.
    /// </summary>
    [SerializeField] public List<InteractionNodeValues> nodeDataList = new();

    [SerializeField] public bool forceStartWithInteractions;
    [SerializeField] public bool singleNodeTree;
    [SerializeField] public bool activateEventNode;
    [SerializeField] public bool eventOverlaysActive;
    [SerializeField] public GameObject eventOverlayImage;
    [SerializeField] public GameObject eventOverlaySprite;
    [SerializeField] public string activeEventKey = "KoiEvent";
    [SerializeField] public string activeEventScene = "Combat Koiland";

    /// <summary>
    /// Compared against Random.Range(0, 100), which yields integers 0 to 99, so 50 gives an even
    /// split: values 50 to 99 take the unbiased path.
    /// </summary>
    private const float ForcedHeroChance = 50;
    /// <summary>
    /// Node handed out and not yet completed; while it is set, GetRandomNodeInteraction keeps
    /// returning it.
    /// </summary>
    private InteractionNodeDataRework currentNode;

    public static InteractionNodeData Instance;
    private List<InteractionNodeDataRework> nodesToPick = new();
    /// <summary>
    /// Snapshot of the pool, restored from or written to the save; it becomes live only through
    /// LoadNodesToPick.
    /// </summary>
    private List<InteractionNodeDataRework> savedNodesToPick = new();

    private void Awake()
    {
        if (!Application.isEditor)
        {
            forceStartWithInteractions = false; //Just in case it's set active on a release build
        }

        if (Instance && Instance != this) //If a node data already exists, destroy this one and return
        {
            Destroy(gameObject);
            return;
        }
        else //Else set this node data as the singleton instance and add a "Don't destroy on load" to it so it doesn't get destroyed whenever we change scenes
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        if (forceStartWithInteractions)
        {
            Debug.LogError("DEBUG forceStartWithInteractions IS ON");
        }
    }

    public InteractionNodeDataRework GetRandomNodeInteraction()
    {
        if (currentNode)
        {
            return currentNode;
        }

        // Deferred query, evaluated against nodesToPick each time it is enumerated; nodes with
        // ZoneId.Noone fit any zone.
        var filteredNodes = nodesToPick.Where(x => x.OnlyInZone == ZoneId.Noone || x.OnlyInZone == MapGlobalInfo.zone);

        // An empty result, including when every remaining node belongs to another zone, refills
        // the whole pool and filters again.
        if (filteredNodes.IsEmpty())
        {
            PopulatePossibleNodesList();

            filteredNodes = nodesToPick.Where(x => x.OnlyInZone == ZoneId.Noone || x.OnlyInZone == MapGlobalInfo.zone);
        }

        // The unbiased path removes the node, keeps it as currentNode and saves, like the biased path.
        if (UnityEngine.Random.Range(0, 100) >= ForcedHeroChance)
        {
            var random = filteredNodes.Random();
            nodesToPick.Remove(random);
            currentNode = random;
            WickedSaveManager.Instance.SaveAll();
            return random;
        }

        // Collects the party's hero IDs and skips null slots; "king" is then dropped so it never
        // biases the pick.
        var heroTags = new List<string>();
        foreach (var heroRework in PartyData.Instance.HeroesRework)
        {
            if (heroRework)
            {
                heroTags.Add(heroRework.ID);
            }
        }

        heroTags.Remove("king");

        // A node qualifies when one of its trigger strings equals a hero ID exactly; with no match
        // the pick falls back to any zone-filtered node.
        var possibleNodes = filteredNodes.Where(x => heroTags.Any(s => x.GetRewardTags().Contains(s)));

        var returnValue = possibleNodes.IsEmpty() ? filteredNodes.Random() : possibleNodes.Random();

        // Removing the node before saving keeps it out of the saved pool, so it is not offered
        // again until a refill.
        nodesToPick.Remove(returnValue);

        currentNode = returnValue;
        
        WickedSaveManager.Instance.SaveAll();

        return returnValue;
    }

    public void CompleteNode()
    {
        currentNode = null;
    }

    /// <summary>
    /// Resets the pool to every authored node, in authored order.
    /// </summary>
    public void PopulatePossibleNodesList()
    {
        nodesToPick.Clear();
        foreach (var data in nodeDataRework)
        {
            nodesToPick.Add(data);
        }
    }

    /// <summary>
    /// Returns the text after the prefix, or the default when the line does not start with it.
    /// Example: "nodeName:Cave" with "nodeName:" gives "Cave", and any trailing character such as
    /// '\r' is kept.
    /// </summary>
    public string GetOtherPartOfCommand(string _line, string _command, string _default)
    {
        if (_line.StartsWith(_command))
        {
            var start = _line.Substring(_command.Length, _line.Length - _command.Length);
            return start;
        }
        else
        {
            return _default;
        }
    }

    /// <summary>
    /// True only when the line starts with the trigger and has exactly one more character. Example:
    /// "if-king" plus a trailing '\r' is 8 characters against a trigger length of 7 and matches,
    /// while a bare "if-king" does not.
    /// </summary>
    public bool CheckIfIsTrigger(string _trigger, int _index, string[] _lines)
    {
        return _lines[_index].StartsWith(_trigger) && _lines[_index].Length - 1 == _trigger.Length;
    }

    /// <summary>
    /// Creates one child object per TextAsset under Resources/Interactions, parses it and records
    /// it; the list is cleared first so repeated calls do not duplicate entries.
    /// </summary>
    private void LoadInteractions()
    {
        nodeDataList.Clear();
        UnityEngine.Object[] resourceLoads = Resources.LoadAll("Interactions/", typeof(TextAsset));
        foreach (var data in resourceLoads)
        {
            var node = new GameObject(data.name, typeof(InteractionNodeValues)).transform;
            node.parent = transform;
            var InteractionData = node.GetComponent<InteractionNodeValues>();
            InteractionData.nodeDataText = (TextAsset)data;
            InteractionData.LoadData();
            nodeDataList.Add(InteractionData);
        }
    }

    public string GetKey()
    {
        return "InteractionNodeData";
    }

    /// <summary>
    /// Legacy and first loads both fall through to SlotLoad.
    /// </summary>
    public void LegacyLoad()
    {
        FirstLoad();
    }

    public void FirstLoad()
    {
        SlotLoad();
    }

    public void SlotLoad()
    {
        // Starts from a full pool with no current node, so missing save keys leave a fresh state.
        ClearNodesToPick();
        
        var jobject = WickedSaveManager.GetGameModeData(GetKey());

        if (jobject.TryGetValue("nodesToPick", out var nodesToPick))
        {
            var nodeNamesAux = (JArray)nodesToPick;

            savedNodesToPick.Clear();
            // Matching is by name against the authored nodes, so order follows nodeDataRework and
            // unknown names are dropped; if nothing matches, the full pool is used instead.
            savedNodesToPick = nodeDataRework.Where(x => nodeNamesAux.Values<string>().Contains(x.NodeName)).ToList();

            if (savedNodesToPick.IsEmpty())
            {
                PopulatePossibleNodesList();
                savedNodesToPick = new List<InteractionNodeDataRework>(this.nodesToPick);
            }
        }

        if (jobject.TryGetValue("currentNode", out var currentNode))
        {
            var nodeNameAux = (string)currentNode;
            
            // An empty or unknown name yields null, meaning no node is in progress.
            this.currentNode = nodeDataRework.Where(x => x.NodeName == nodeNameAux).FirstOrDefault();
        }
    }

    /// <summary>
    /// Only the local-run slot carries data; the other three slots return null.
    /// </summary>
    public JObject GetSavableDataGlobal()
    {
        return null;
    }

    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        // Also refreshes the snapshot, so a later LoadNodesToPick restores what was just saved.
        savedNodesToPick.Clear();
        savedNodesToPick.AddRange(nodesToPick);

        JArray nodesList = new JArray();
        foreach (var nodeName in nodesToPick.Select(x => x.NodeName))
        {
            nodesList.Add(JToken.FromObject(nodeName));
        }

        JObject jsonOutput = new JObject();

        jsonOutput.Add("nodesToPick", nodesList);

        // Saved as an empty string when no node is in progress.
        jsonOutput.Add("currentNode", currentNode ? currentNode.NodeName : "");

        return jsonOutput;
    }

    /// <summary>
    /// Replaces the live pool with the snapshot from the last load or save.
    /// </summary>
    public void LoadNodesToPick()
    {
        nodesToPick.Clear();
        nodesToPick.AddRange(savedNodesToPick);
    }

    public void ClearNodesToPick()
    {
        PopulatePossibleNodesList();
        currentNode = null;
    }
}
