/*
 * Groups tooltip presets so a whole cluster can be hidden or shown together.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TooltipActivationPositionalAux
{
    [SerializeField] private List<TooltipPreset> presets = new List<TooltipPreset>();
    
    public void SetHidden(bool hidden)
    {
        foreach (TooltipPreset preset in presets)
        {
            preset.Hidden = hidden;
        }
    }
}
