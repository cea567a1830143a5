/*
 * Holds static, program-wide access points for achievements, saves and server identity. All three
 * are backed by Steam implementations created in Awake. Start then records whether Steam came up,
 * and only after that starts the save manager, so saving begins once Connected is set.
 */
using System.Collections;
using UnityEngine;

public class ConnectionManager : MonoBehaviour
{
    public static ConnectionManager Instance;
    /// <summary>
    /// Written only in Start, so it reads false until that coroutine has passed its first frame.
    /// </summary>
    public static bool Connected;
    public static IConnectionAchievement AchievementConnection;
    public static IConnectionSave SaveConnection;
    public static IConnectionServer ServerConnection;
    

    void Awake()
    {
        Instance = this;

        AchievementConnection = new ConnectionSteamAchievement();
        SaveConnection = new ConnectionSteamSave();
        ServerConnection = new ConnectionSteamServer();
    }

    IEnumerator Start()
    {
        UI.SplashScreen.ChangeWhatIsLoading("LogIn");
        // Yields a frame so the splash screen can show the "LogIn" label before the Steam check.
        yield return null;

        try
        {
            Connected = SteamManager.Initialized;
        }
        catch (System.Exception)
        {
            // Any exception while reading Steam's state is treated as offline rather than stopping
            // the save manager from starting below.
            Connected = false;
            Debug.LogError("STEAM INIT FAILED");
        }

        yield return null;
        
        WickedSaveManager.Instance.Initialize();
    }

    bool IsCloudEnabled()
    {
        return SaveConnection.GetCloudState();
    }
}
