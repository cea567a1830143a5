/*
 * Serializable record of one item's id and its attribute pairs.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveItemData
{
    public string ID;
    //collection of attributes
    public List<AttKeyValue> Attributes;

}
