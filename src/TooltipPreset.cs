/*
 * Per-element tooltip settings: the type, shift-only visibility, a Hidden flag, and an optional
 * attribute controller. Subclasses add fields for basic keys, hero text or skill text.
 */
using System.ComponentModel;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lean.Localization;
using UnityEngine.Rendering;
using static ClassicTooltips;

public class TooltipPreset : MonoBehaviour
{
    public TooltipType Preset;
    public bool OnlyVisibleWithShift;
    public bool Hidden;

    [SerializeField] private AttributeController overrideAtt;
    private void Awake()
    {
        // Falls back to an AttributeController on the same object when the inspector leaves the
        // field empty.
        if (!overrideAtt)
        {
            overrideAtt = GetComponent<AttributeController>();
        }        
    }

    public void ChangePreset(TooltipType _preset)
    {
        Preset = _preset;
    }

    public AttributeController GetAttOverride()
    {
        return overrideAtt;
    }
}

public class TooltipPresetBasic : TooltipPreset
{
    public string TooltipKey;
}

public class TooltipPresetHero : TooltipPreset
{
    [TextArea(2, 5)] public string Description;
    [TextArea(2, 5)] public string FlavorAlt;
}

public class TooltipPresetSkill : TooltipPreset
{
    [TextArea(2, 5)] public string Title;
    /// <summary>
    /// Cooldown and Description are hidden from the inspector.
    /// </summary>
    [HideInInspector] public string Cooldown;
    [HideInInspector] public string Description;
}
