/// <summary>
/// All cobmat difficult types
/// </summary>
public enum CombatDifficulties
{
    /// <summary>
    /// Normal 1 Difficulty
    /// </summary>
    Normal1,
    /// <summary>
    /// Normal 2 Difficulty
    /// </summary>
    Normal2,
    /// <summary>
    /// Normal 3 Difficulty
    /// </summary>
    Normal3,
    /// <summary>
    /// Normal 4 Difficulty
    /// </summary>
    Normal4,
    /// <summary>
    /// Normal 5 Difficulty
    /// </summary>
    Normal5,
    /// <summary>
    /// Normal 6 Difficulty
    /// </summary>
    Normal6,
    /// <summary>
    /// Normal 7 Difficulty
    /// </summary>
    Normal7,
    /// <summary>
    /// Elite Difficulty Type
    /// </summary>
    Elite,
    /// <summary>
    /// Elite is 7, Elite2 8, Elite3 9 and Boss 10. Inserting here renumbers Boss, Event and Event2.
    /// </summary>
    Elite2,
    Elite3,
    /// <summary>
    /// Boss Difficulty Type
    /// </summary>
    Boss,
    /// <summary>
    /// Event Difficultly type
    /// </summary>
    Event,
    /// <summary>
    /// A more hard event
    /// </summary>
    Event2

}
