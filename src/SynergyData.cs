/*
 * Inspector-configured display data for a synergy; the translated name is looked up under
 * "synergyName_" plus Name, with an empty fallback.
 */
using TMPro;
using UnityEngine;
using Lean.Localization;



public class SynergyData : MonoBehaviour
{
    public Sprite Sprite;
    public string ID;
    public string Name;
    public Color Color;
    [TextArea(5,20)] public string EffectDescription;
    [TextArea(5, 20)] public string EffectDescriptionExtended;
    [TextArea(5, 20)] public string FlavorText;

    public string GetTranslatedName()
    {
        return LeanLocalization.GetTranslationText("synergyName_" + Name, "");
    }
}
