/// <summary>
/// Ten run modifier options, numbered 0 through 9 in declaration order.
/// </summary>
public enum DifficultyModifierOptions
{
    HalloweenEvent,
    XmasEvent,
    RollAlwaysCosts1,
    CreativeMode,
    DisableSuddenDeath,
    RemoveRollButton,
    Merciless,
    PermaDeath,
    JustKingRun,
    DeityAltar
}
