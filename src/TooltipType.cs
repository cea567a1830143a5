/// <summary>
/// Tooltip kinds in lower case, from basic at 0 to pet at 6.
/// </summary>
public enum TooltipType
{
    basic,
    hero,
    skillLocked,
    skill,
    buff,
    item,
    pet
}
