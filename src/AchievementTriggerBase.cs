using System;

/// <summary>
/// Custom progress logic of an AchievementData. Held as plain data inside the achievement asset:
/// Subscribe hooks it to the game events, Load and Save move its state in and out of the
/// achievement's Extras.
/// </summary>
[Serializable]
public abstract class AchievementTriggerBase
{
    protected AchievementData Achievement;

    public virtual void Subscribe(AchievementData achievement)
    {
        Achievement = achievement;
    }

    public virtual void Load()
    {
    }

    public virtual void Save()
    {
    }

    public virtual string TooltipExtra()
    {
        return "";
    }

    public static implicit operator bool(AchievementTriggerBase trigger)
    {
        return trigger is not null;
    }
}
