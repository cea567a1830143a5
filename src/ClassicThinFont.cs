using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Live check of the translation's named font: the "MainFont" translation's TMP asset is read,
/// and when it is the thin CJK font, UI roots get <see cref="RootClass"/> so their measures can
/// be narrowed for it.
/// </summary>
public static class ClassicThinFont
{
    public const string RootClass = "jk-thin-font";

    private const string FontPhrase = "MainFont";

    public static bool Active
    {
        get
        {
            TMP_FontAsset font = LeanLocalization.GetTranslation(FontPhrase)?.Data as TMP_FontAsset;
            // Matched by asset name, so a renamed font asset no longer counts as the thin font.
            return font && font.name.Contains("wqy-zenhei");
        }
    }

    /// <summary>Applies or removes the class on a panel's root.</summary>
    public static void Apply(VisualElement root)
    {
        // Called again when the language changes; the class is removed when the font no longer
        // matches.
        root?.EnableInClassList(RootClass, Active);
    }
}
