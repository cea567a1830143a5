/*
 * The base type for buffs. Id is the key BuffController stores and stacks by, and Team tells a
 * buff from a debuff. Activate returning false keeps the buff from being stored.
 */
using UnityEngine;

public abstract class BuffBase
{
    /// <summary>
    /// -1 means the buff has no team.
    /// </summary>
    public int Team = -1;
    
    public Sprite Sprite;
    public string Id;
    
    public abstract bool Activate(BuffController buffController, EntityController owner);
    public abstract void Stack(BuffBase newInstance);
    public abstract void Deactivate();

    public void SetTeam(int team)
    {
        Team = team;
    }
}
