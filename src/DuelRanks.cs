/// <summary>
/// Duel rank tiers, where Bronze is 0 and Ranked is 3.
/// </summary>
public enum DuelRanks
{
    Bronze,
    Silver,
    Gold,
    Ranked
}
