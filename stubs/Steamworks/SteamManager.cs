// Stand-in for Steamworks.NET's SteamManager sample script (global namespace): made on first use, kept across scenes, delivers Steam callbacks each frame.
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    // Not part of the sample: whether the local Steam client counts as running (a test can turn it off).
    public static bool ClientRunning = true;

    public static bool Initialized
    {
        get
        {
            EnsureInstance();
            return ClientRunning;
        }
    }

    internal static void EnsureInstance()
    {
        if (s_instance == null) new GameObject("SteamManager").AddComponent<SteamManager>();
    }

    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        SteamClient.RunCallbacks();
    }
}
