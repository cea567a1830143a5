using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Identity of anything on the battlefield: its team (1 party, 2 enemies, -1 none), the team it was
/// created on, its kind, its tags, the party slot it counts for and the entity that made it.
/// </summary>
public class EntityController : MonoBehaviour
{
    [SerializeField] private int team = -1;
    [SerializeField] private int originalTeam = -1;

    public EntityType Type;
    public List<string> Tags = new List<string>();

    /// <summary>
    /// Party slot credited with what this entity does (0-3 heroes, 4 the king); -1 outside the party.
    /// </summary>
    public int partyDataPosition = -1;

    private EntityController owner;

    /// <summary>
    /// Passes the new team and whether the original team changed with it.
    /// </summary>
    public event Action<int, bool> OnChangeTeam;

    public int Team => team;

    /// <summary>
    /// The team the entity belongs to, kept while effects such as charms switch Team for a while.
    /// </summary>
    public int OriginalTeam => originalTeam;

    public bool IsOfTag(string tag)
    {
        return Tags.Contains(tag);
    }

    public void SetTeam(int newTeam, bool overrideOriginal = true)
    {
        team = newTeam;
        if (overrideOriginal)
        {
            originalTeam = newTeam;
        }

        OnChangeTeam?.Invoke(newTeam, overrideOriginal);
    }

    /// <summary>
    /// Makes this entity a creation of newOwner: same team, same original team, same party slot.
    /// </summary>
    public void LinkTeam(EntityController newOwner)
    {
        if (!newOwner)
        {
            return;
        }

        owner = newOwner;
        partyDataPosition = newOwner.GetPartyDataPosition();
        team = newOwner.Team;
        originalTeam = newOwner.OriginalTeam;
        OnChangeTeam?.Invoke(team, true);
    }

    /// <summary>
    /// The entity this one was linked to, or null for an entity nobody created.
    /// </summary>
    public EntityController GetOwner()
    {
        return owner;
    }

    public int GetPartyDataPosition()
    {
        return partyDataPosition;
    }

    public void DefinePartyDataPosition(int position)
    {
        partyDataPosition = position;
    }
}
