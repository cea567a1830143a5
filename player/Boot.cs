using UnityEngine;

/// <summary>
/// The engine's part of the start: the build's scene list and the boot scene, built from the game's own classes.
/// </summary>
public static class Boot
{
    public const string ClassicFolder = "Assets/@/Scene/Classic/";

    public static readonly string[] Scenes =
    {
        "SplashScreen", "Menu", "Zones Web", "Shop Rework First", ClassicFolder + "Shop First Classic UI",
        "Shop Rework", ClassicFolder + "Shop Classic UI", "Map", "Combat", "Combat Deep", "Combat Deep Zone",
        "Combat Dreek", "Combat Frost", "Combat Frost Zone", "Combat Halloween", "Combat Koiland", "Combat Owl",
        "InteractionNode", "VictoryScreen", "Duel First", ClassicFolder + "Duel First Classic UI", "Duel Shop",
        ClassicFolder + "Duel Shop Classic UI", "Duel Combat", "Duel Victory Screen", "Shop Test"
    };

    public static void SetBuildScenes()
    {
        Engine.SetBuildScenes(Scenes);
    }
}
