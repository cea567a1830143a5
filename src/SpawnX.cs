/// <summary>
/// Horizontal spawn column (Left, Mid, Right), combined with SpawnY inside Corner.
/// </summary>
public enum SpawnX
{
    Left,
    Mid,
    Right
}
