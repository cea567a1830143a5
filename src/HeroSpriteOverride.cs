/*
 * Gives a sprite ID for a position once the hero's level reaches minLevel, and an empty string
 * below it. The default minLevel of -1 lets every level qualify, and positions are read through
 * SafeIndex from a four-entry list.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroSpriteOverride : MonoBehaviour
{
    [SerializeField] private int minLevel;
    [SerializeField] private List<string> spriteIDs;

    public HeroSpriteOverride()
    {
        minLevel = -1;
        spriteIDs = new() { "", "", "", "" };
    }

    public string GetSprite(int pos, int level)
    {
        if (minLevel > level)
            return "";

        return spriteIDs.SafeIndex(pos);
    }
}
