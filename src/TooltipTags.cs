/*
 * A serializable wrapper lets the inspector edit lists of string lists, stored as Tags and
 * FavoriteAttributes.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class TooltipTagsAux
{
    public List<string> Values = new List<string>();
}

public class TooltipTags : MonoBehaviour
{
    public List<TooltipTagsAux> Tags = new List<TooltipTagsAux>();
    public List<TooltipTagsAux> FavoriteAttributes = new List<TooltipTagsAux>();
}
