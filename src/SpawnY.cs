/// <summary>
/// Vertical spawn row (Top, Mid, Bot), combined with SpawnX inside Corner.
/// </summary>
public enum SpawnY
{
    Top,
    Mid,
    Bot
}
