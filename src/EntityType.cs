/// <summary>
/// Entity kinds. HiddenUnit comes last as 4, after NoType and not next to Unit.
/// </summary>
public enum EntityType
{
    Unit,
    Projectile,
    Skill,
    NoType,
    HiddenUnit
}
