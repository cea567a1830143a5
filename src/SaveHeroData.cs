/*
 * Serializable record of one hero's id, levels, tokens, attribute pairs and carried items.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveHeroData
{
    public string ID;
    public int Level, LoopLevel, Tokens;
    //collection of attributes
    public List<AttKeyValue> Attributes = new List<AttKeyValue>();
    public List<SaveItemData> Items = new List<SaveItemData>();

}
