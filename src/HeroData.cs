/*
 * Serializable record of one hero's progress: tokens, level limits and items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class HeroData
{
    /// <summary>
    /// Keeps data saved under the old field name "hero" when it loads.
    /// </summary>
    [FormerlySerializedAs("hero")]
    public Heroes.Hero Hero;
    public int Tokens = 0;
    public int Level = 1;
    public int MaxLevel = 3;
    public int TokensPerLevel = 5;
    public List<ItemData> Items = new();

    public HeroData() { }
    public HeroData(Heroes.Hero hero)
    {
        Hero = hero;
    }
    /// <summary>
    /// Copies all fields except Items, so the copy starts with a new empty list.
    /// </summary>
    public HeroData(HeroData heroData)
    {
        Hero = heroData.Hero;
        Tokens = heroData.Tokens;
        TokensPerLevel = heroData.TokensPerLevel;
        Level = heroData.Level;
        MaxLevel = heroData.MaxLevel;
    }

    /// <summary>
    /// Resets only Hero and Tokens; IsValid then returns false.
    /// </summary>
    public void Clear()
    {
        Hero = null;
        Tokens = 0;
    }
    public bool IsValid()
    {
        return Hero != null;
    }
}
