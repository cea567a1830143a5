/// <summary>
/// Item pool preference backed by int: neutral is 0, favorite is 1 and banned is 2.
/// </summary>
public enum ItemPoolState : int
{
    neutral,
    favorite,
    banned
}
