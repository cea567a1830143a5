using System.Collections.Generic;

/// <summary>
/// One stat of an item. Restrictions are entity tags (a position such as "front" or a synergy);
/// when any are listed the stat only applies to an entity carrying one of them.
/// </summary>
[System.Serializable]
public class ItemAux
{
    public AttKeyValue Attribute = new AttKeyValue();
    public List<string> Restrictions = new List<string>();
    public ItemGroupType Group;
}
