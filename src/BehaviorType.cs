/// <summary>
/// Entity types by role: heroes and the other fighting units are EntityType.Unit.
/// </summary>
public static class BehaviorType
{
    public const EntityType Hero = EntityType.Unit;
}
