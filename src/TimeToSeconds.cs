/// <summary>
/// Seconds in one minute, hour and day, for timers kept in seconds.
/// </summary>
public static class TimeToSeconds
{
    public const int Minutes = 60;
    public const int Hours = 60 * Minutes;
    public const int Days = 24 * Hours;
}
