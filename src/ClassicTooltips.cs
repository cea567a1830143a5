/*
 * Decides whether classic tooltips are in use and maps scene names between rework and classic
 * variants. The preference is cached from PlayerPrefs in saved, while Enabled reads a separate
 * snapshot, active, which is refreshed only on Single scene loads and in RouteScene, so a changed
 * Preference applies from then on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ClassicTooltips
{
    const string PrefKey = "ClassicTooltips";

    static bool? saved;
    static bool? active;

    public static bool Preference
    {
        // A missing key yields 0, so the preference defaults to off.
        get => saved ??= PlayerPrefs.GetInt(PrefKey, 0) == 1;
        set
        {
            saved = value;
            PlayerPrefs.SetInt(PrefKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    static bool Active => active ??= Preference;

    /// <summary>
    /// Clears both caches at startup; removing the handler before adding it keeps exactly one
    /// subscription.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics()
    {
        saved = null;
        active = null;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single) active = Preference;
    }

    public static bool Enabled => Active && WickedSaveManager.CurrentGameMode != "Tutorial";

    /// <summary>
    /// Null when classic is on, so callers using ?. skip the side panel.
    /// </summary>
    public static SideToolTipManager Side => Enabled ? null : SideToolTipManager.Instance;

    public const string ShopScene = "Shop Classic UI";
    public const string ShopFirstScene = "Shop First Classic UI";
    public const string DuelShopScene = "Duel Shop Classic UI";
    public const string DuelFirstScene = "Duel First Classic UI";

    public static string RouteScene(string scene)
    {
        // With classic on, "Duel Shop" becomes "Duel Shop Classic UI"; BaseScene maps it back.
        active = Preference;
        if (!Enabled) return scene;
        return scene switch
        {
            "Shop Rework"       => ShopScene,
            "Shop Rework First" => ShopFirstScene,
            "Duel Shop"         => DuelShopScene,
            "Duel First"        => DuelFirstScene,
            _ => scene
        };
    }

    public static string BaseScene(string scene) => scene switch
    {
        ShopScene      => "Shop Rework",
        ShopFirstScene => "Shop Rework First",
        DuelShopScene  => "Duel Shop",
        DuelFirstScene => "Duel First",
        _ => scene
    };

    /// <summary>
    /// True for "Shop Rework" and "Shop Classic UI", not for the First variants.
    /// </summary>
    public static bool IsShopScene(string scene) => BaseScene(scene) == "Shop Rework";

    public static bool IsClassicScene(Scene scene) => scene.path.StartsWith("Assets/@/Scene/Classic/");

    public static bool UnlockAllInEditor(GameObject go) => Application.isEditor && IsClassicScene(go.scene);
}
