/// <summary>
/// Older name of the centre party slot, the king's, which stands for the whole team.
/// </summary>
public static class MyPositionSlot
{
    public const PartyHero.SlotPosition TEAM = PartyHero.SlotPosition.KING;
}
