using System.Globalization;
using Lean.Localization;

public static class StringExtensions
{
    /// <summary>
    /// The phrase for this key in the current language.
    /// </summary>
    public static string GetTranslation(this string key)
    {
        return LeanLocalization.GetTranslationText(key);
    }

    /// <summary>
    /// Capitalises the first letter of every word ("no cost" gives "No Cost").
    /// </summary>
    public static string ToTitleCase(this string text)
    {
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text ?? string.Empty);
    }
}
