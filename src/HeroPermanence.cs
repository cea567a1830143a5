/*
 * Serializable per-hero record that pairs a HeroDataRework with totals for damage dealt, damage
 * taken and healing.
 */
using System;
using UnityEngine;

[Serializable]
public struct HeroPermanence
{
    public HeroDataRework hero;
    public float damageDelt;
    public float damageTaken;
    public float totalHeal;
}
