/*
 * Maps stat keys to TextMeshPro sprite tags and to localized stat names for tooltip lines.
 */
using Lean.Localization;
using UnityEngine;

public static class StatIconRegistry
{
    /// <summary>
    /// Unknown keys give an empty string, which TooltipCellHero's SetupStatusValues uses to skip
    /// that stat entirely.
    /// </summary>
    public static string GetStatIcon(string stat) => stat switch
    {
        "ad" => "<sprite=0>",
        "ap" => "<sprite=25>",
        "cdr" => "<sprite=1>",
        "fixedcdr" => "<sprite=2>",
        "hp" => "<sprite=4>",
        "armor" => "<sprite=5>",
        "mSpeed" => "<sprite=12>",
        "short" => "<sprite=6>",
        "medium" => "<sprite=7>",
        "long" => "<sprite=8>",
        "melee" => "<sprite=13>",
        "cold" => "<sprite=14>",
        "coldActive" => "<sprite=15>",
        "mSlow" => "<sprite=16>",
        "block" => "<sprite=17>",
        "bleed" => "<sprite=18>",
        "pocketCleric" => "<sprite=19>",
        "barkskin" => "<sprite=20>",
        "root" => "<sprite=21>",
        "haste" => "<sprite=1>",
        "hasteSlow" => "<sprite=23>",
        "stun" => "<sprite=11>",
        "burn" => "<sprite=9>",
        "gold" => "<sprite=24>",
        _ => ""
    };

    /// <summary>
    /// Covers fewer keys than GetStatIcon, so keys such as cold or block yield an empty name; dmg
    /// and heal have names but no icon, so SetupStatusValues skips them before asking.
    /// </summary>
    public static string GetStatName(string stat) => stat switch
    {
        "dmg"   => LeanLocalization.GetTranslationText("StatName_damage"),
        "cdr"   => LeanLocalization.GetTranslationText("StatName_haste"),
        "heal"  => LeanLocalization.GetTranslationText("StatName_heal"),
        "hp"    => LeanLocalization.GetTranslationText("StatName_health"),
        "armor" => LeanLocalization.GetTranslationText("StatName_armor"),
        "mSpeed"=> LeanLocalization.GetTranslationText("StatName_speed"),
        "ad"    => LeanLocalization.GetTranslationText("StatName_str"),
        "ap"    => LeanLocalization.GetTranslationText("StatName_int"),
        _       => ""
    };
}
