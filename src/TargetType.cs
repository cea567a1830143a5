/// <summary>
/// Target choices, where All and Any are separate values and Closest is 4.
/// </summary>
public enum TargetType
{
    Enemy,
    Ally,
    All,
    Any,
    Closest
}
