/// <summary>
/// Permanence for XMas event
/// </summary>
public static class XmasPermanence
{
    /// <summary>
    /// the current points that the player has in the event
    /// </summary>
    public static int ActualPoints;

    /// <summary>
    /// The flag that prevents the player to get info about the next gift
    /// </summary>
    public static bool HasSlept;
}
