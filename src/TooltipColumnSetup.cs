/*
 * Holds the list of tooltip presets for one column.
 */
using System.Collections.Generic;
using UnityEngine;

public class TooltipColumnSetup : MonoBehaviour
{
    [SerializeField] public List<TooltipPreset> Presets = new List<TooltipPreset>();
}
