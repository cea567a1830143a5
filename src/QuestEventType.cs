/// <summary>
/// Quest timing categories Daily, Weekly, Event and Repeatable, numbered 0 to 3.
/// </summary>
public enum QuestEventType
{
    Daily,
    Weekly,
    Event,
    Repeatable
}
