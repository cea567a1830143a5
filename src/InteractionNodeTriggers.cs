/*
 * Parses one trigger block of a node text file. Starting at the line after the trigger key, it
 * reads option text and collects every other line as a raw reward until the block ends.
 */
using System.Collections.Generic;

using UnityEngine;
public class InteractionNodeTriggers : MonoBehaviour
{
    public List<string> rewards = new List<string>();
    public string trigger;
    public string optionDescription;
    public string optionConsequence;
    public int indexInList;
    public void LoadTrigger(int _indexStart, string[] _lines, int _personalIndex)
    {
        indexInList = _personalIndex;
        for (int i = _indexStart; i < _lines.Length; i++)
        {
            // Escaped "\\n" sequences become real line breaks before colour tags are replaced.
            if (_lines[i].StartsWith("optionDescription:"))
            {
                optionDescription = ColorManager.Instance.ReplaceColorTags(InteractionNodeData.Instance.GetOtherPartOfCommand(_lines[i], "optionDescription:", optionDescription).Replace("\\n", "\n"));
            }
            if (_lines[i].StartsWith("optionConsequence:"))
            {
                optionConsequence = ColorManager.Instance.ReplaceColorTags(InteractionNodeData.Instance.GetOtherPartOfCommand(_lines[i], "optionConsequence:", optionConsequence).Replace("\\n", "\n"));
            }

            // The block ends at the next exact trigger line, an empty line or any line under two
            // characters, so a lone '\r' also ends it; setting i past the end stops the loop.
            if(InteractionNodeData.Instance.CheckIfIsTrigger("if-", i, _lines) || _lines[i] == "" || _lines[i] == "\n" || _lines[i].Length < 2)
            {
                i = _lines.Length;
            }
            else if(!_lines[i].StartsWith("optionDescription:") && !_lines[i].StartsWith("optionConsequence:"))
            {
                rewards.Add(_lines[i].Replace("\\n", "\n"));
            }
        }
    }
}
