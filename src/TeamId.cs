/// <summary>
/// Values of EntityController.Team; -1 is no team.
/// </summary>
public enum TeamId
{
    Neutral = -1,
    Party = 1,
    Enemy = 2
}
