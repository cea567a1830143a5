/*
 * Node asset holding a name, colour, zone restriction and a list of triggers, which Load fills
 * from a node parsed from text.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class InteractionNodeDataRework : SerializedScriptableObject
{
    public string NodeName;
    public Color NodeColor;
    public ZoneId OnlyInZone;
    public List<InteractionNodeTriggerRework> Triggers = new();

    public void Load(InteractionNodeValues oldData)
    {
        NodeName = oldData.nodeName;

        // When the colour string fails to parse, NodeColor keeps its previous value.
        if (ColorUtility.TryParseHtmlString(oldData.nodeColor, out var color))
        {
            NodeColor = color;
        }

        // Any zone text other than the five listed, including "any", becomes ZoneId.Noone, which
        // node selection treats as valid in every zone.
        OnlyInZone = oldData.onlyInZone switch
        {
            "forest" => ZoneId.Forest,
            "frost" => ZoneId.Frost,
            "deep" => ZoneId.Deep,
            "koiland" => ZoneId.Koiland,
            "dreek" => ZoneId.Dreek,
            _ => ZoneId.Noone
        };

        // Appends without clearing, so loading twice doubles the triggers.
        foreach (var triggersListData in oldData.triggers)
        {
            Triggers.Add(new InteractionNodeTriggerRework(triggersListData));
        }
    }

    /// <summary>
    /// These trigger strings are the tags that selection compares with hero IDs.
    /// </summary>
    public IEnumerable<string> GetRewardTags()
    {
        return Triggers.Select(x => x.Trigger);
    }

    private void Work()
    {
        Triggers.ForEach(x => x.Work());
    }
}
