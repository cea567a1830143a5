/// <summary>
/// All zone id's to diferenciate the zone infos
/// </summary>
public enum ZoneId
{
    /// <summary>
    /// Noone is 0, so default(ZoneId) is Noone.
    /// </summary>
    Noone,
    Forest,
    Frost,
    Deep,
    Koiland,
    Dreek,
    Halloween,
}
