/*
 * Splices its preset list into tooltipColumnSetup.Presets at insertPosition while enabled, and
 * removes that many entries from the same index when disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuelInsertTooltip : MonoBehaviour
{
    [SerializeField] int insertPosition;
    [SerializeField] TooltipColumnSetup tooltipColumnSetup;
    [SerializeField] List<TooltipPreset> tooltips = new();

    void OnEnable() => tooltipColumnSetup.Presets.InsertRange(insertPosition, tooltips);

    void OnDisable() => tooltipColumnSetup.Presets.RemoveRange(insertPosition, tooltips.Count);
}
