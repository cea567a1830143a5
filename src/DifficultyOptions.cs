/// <summary>
/// Difficulty presets Easy, Normal and Hard, with Personalized as value 3.
/// </summary>
public enum DifficultyOptions
{
    Easy,
    Normal,
    Hard,
    Personalized
}
