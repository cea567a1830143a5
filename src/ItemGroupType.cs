/// <summary>
/// Item grouping values: Solo is 0 and Party is 1.
/// </summary>
public enum ItemGroupType
{
    Solo,
    Party
}
