/// <summary>
/// Values are explicit and out of declaration order. None is 2 and Halloween is 0, so
/// default(EventOptions) is Halloween, not None.
/// </summary>
public enum EventOptions
{
    /// <summary>
    /// Leave empty for no events - at least October to early December
    /// </summary>
    None = 2,
    /// <summary>
    /// Is on during All Hallows Eve / Halloween - October 31st to November 3rd
    /// </summary>
    Halloween = 0,
    /// <summary>
    /// Is on during Christmas - December 20th to December 28th
    /// </summary>
    Xmas = 1,
    /// <summary>
    /// Silly old event
    /// </summary>
    AprilFools = 3,
    /// <summary>
    /// Hero Birthdays! A event to celebrate the birthday of each hero, or you know... give gifts to poor peter
    /// </summary>
    BirthDay = 4
}
