using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hit or heal on its way to a Health: the converters may change it before it lands. The owner
/// fields say which party slot and team are credited (-1 for none).
/// </summary>
public class DamagePayload
{
    public float Value;
    public bool IsLethal = true;
    public EntityController Target;
    public EntityController Owner;
    public int OwnerPosition = -1;
    public int OwnerTeam = -1;
    /// <summary>
    /// "current" makes a percentage hit take its share of the remaining health instead of the max.
    /// </summary>
    public List<string> Tags = new List<string>();
    public Color ColorOverride;

    public DamagePayload()
    {
    }

    public DamagePayload(float value, EntityController owner = null)
    {
        Value = value;
        SetOwner(owner);
    }

    public DamagePayload(DamagePayload other)
    {
        Value = other.Value;
        IsLethal = other.IsLethal;
        Target = other.Target;
        Owner = other.Owner;
        OwnerPosition = other.OwnerPosition;
        OwnerTeam = other.OwnerTeam;
        Tags = new List<string>(other.Tags);
        ColorOverride = other.ColorOverride;
    }

    public void SetOwner(EntityController owner)
    {
        Owner = owner;
        OwnerPosition = owner ? owner.GetPartyDataPosition() : -1;
        OwnerTeam = owner ? owner.OriginalTeam : -1;
    }
}
