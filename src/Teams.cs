/// <summary>
/// Team numbers as int constants, for comparisons with EntityController.Team.
/// </summary>
public static class Teams
{
    public const int Party = (int)TeamId.Party;
}
