/*
 * Parses a node text file into header values and child trigger objects. LoadData splits the text
 * on '\n', reads the nodeColor, onlyInZone, nodeName and nodeDescription lines, and tests every
 * line against every trigger key. Each match passes the following lines to a new
 * InteractionNodeTriggers child through CreateTrigger. Parsing goes through
 * InteractionNodeData.Instance and ColorManager.Instance, so both must exist first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class InteractionNodeValues : MonoBehaviour
{
    public List<InteractionNodeTriggers> triggers = new List<InteractionNodeTriggers>();
    public List<string> triggerTags = new List<string>();
    /// <summary>
    /// A line counts as a trigger only when it is one of these keys followed by exactly one
    /// character; other "if-" lines are not recognised.
    /// </summary>
    public string[] triggerKeys = new string[] 
    { "if-king", "if-front", "if-right", "if-back", "if-left", 
      "if-rusher", "if-hasty", "if-tough", "if-shadybusiness", "if-hothands", "if-frenzy", "if-protagonist", "if-strategist", "if-heavenly",
      "if-hero", "if-bard", "if-rogue", "if-berserker", "if-knight", "if-captain", "if-wizard", "if-imp", "if-archer", "if-hoplite", "if-ranger", "if-cleric", "if-paladin",
      "if-cold", "if-viking", "if-frostwitch", 
      "if-deep", "if-sharkmancer", "if-deepcultist",
      "if-woodlander", "if-huntress", "if-druid", 
      "if-yokai", "if-oni", "if-ronin", "if-wukong", "if-plaguedoctor", "if-champ",
      "if-slayer", "if-cupid", "if-thesun", "if-artificer", "if-lich", "if-coolboy", "if-biomancer",
      "if-pyro", "if-mythic", "if-medusa", "if-cyclops", "if-siren" };

    public TextAsset nodeDataText;

    public string onlyInZone = "any";

    public string nodeColor;
    public string nodeName;
    public string nodeDescription;

    public void LoadData()
    {
        // Splitting on '\n' alone leaves '\r' at the end of lines in CRLF text; only nodeColor is
        // trimmed, so the other values keep it.
        var lines = $"{nodeDataText.text}".Split('\n');
        // Kept in step with the foreach so CheckIfIsTrigger can look up the same line by index.
        var i = 0;
        foreach (var line in lines)
        {
            if (line.StartsWith("nodeColor:"))
            {
                var n = InteractionNodeData.Instance.GetOtherPartOfCommand(line, "nodeColor:", nodeColor);
                // Removes any trailing '\r' before the colour lookup.
                nodeColor = ColorManager.Instance.GetKeyHex(n.TrimEnd('\r'));
            }
            if (line.StartsWith("onlyInZone:"))
            {
                onlyInZone = InteractionNodeData.Instance.GetOtherPartOfCommand(line, "onlyInZone:", onlyInZone);
            }
            if (line.StartsWith("nodeName:"))
            {
                nodeName = InteractionNodeData.Instance.GetOtherPartOfCommand(line, "nodeName:", nodeName);
            }
            if (line.StartsWith("nodeDescription:"))
            {
                nodeDescription = ColorManager.Instance.ReplaceColorTags(InteractionNodeData.Instance.GetOtherPartOfCommand(line, "nodeDescription:", nodeDescription));
            }

            foreach (var t in triggerKeys)
            {
                if (InteractionNodeData.Instance.CheckIfIsTrigger(t, i, lines))
                {
                    CreateTrigger(t, i + 1, lines);
                }
            }

            i++;
        }
    }

    /// <summary>
    /// The trigger's index is the list count before adding, so the first trigger gets 0;
    /// triggerTags mirrors triggers in the same order.
    /// </summary>
    public void CreateTrigger(string _name, int _indexStart, string[] _lines)
    {
        var node = new GameObject(_name, typeof(InteractionNodeTriggers)).transform;
        node.parent = transform;
        var triggerData = node.GetComponent<InteractionNodeTriggers>();

        triggerData.trigger = _name.Replace("\\n", "\n");
        triggerData.LoadTrigger(_indexStart, _lines, triggers.Count);
        triggers.Add(triggerData);
        triggerTags.Add(triggerData.trigger);
    }
}
