using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class AndroidImmersiveMode : MonoBehaviour
{
    private const int BehaviorShowTransientBarsBySwipe = 2;
    private const float StartDelay = 1.5f;
    private const float SceneDelay = 0.25f;

    private static readonly HashSet<string> KeepAwakeScenes = new HashSet<string>
    {
        "Combat",
        "Combat Deep",
        "Combat Dreek",
        "Combat Frost",
        "Combat Halloween",
        "Combat Koiland",
        "Duel Combat",
    };

    private static AndroidImmersiveMode instance;

    private Coroutine immersiveRoutine;

    private void Start()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

#if UNITY_ANDROID && !UNITY_EDITOR
        SceneManager.sceneLoaded += OnSceneLoaded;
        ApplySleepTimeout(SceneManager.GetActiveScene().name);
        RequestImmersive("start", StartDelay);
#endif
    }

    private void OnDestroy()
    {
        if (instance == this)
            SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus || instance != this) return;

        RequestImmersive("focus", 0f);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode != LoadSceneMode.Single) return;

        ApplySleepTimeout(scene.name);
        RequestImmersive("scene:" + scene.name, SceneDelay);
    }

    private static void ApplySleepTimeout(string sceneName)
    {
        Screen.sleepTimeout = KeepAwakeScenes.Contains(sceneName)
            ? SleepTimeout.NeverSleep
            : SleepTimeout.SystemSetting;
    }

    private void RequestImmersive(string reason, float initialDelay)
    {
    }

    private System.Collections.IEnumerator ImmersiveRoutine(string reason, float initialDelay)
    {
        if (initialDelay > 0f)
            yield return new WaitForSeconds(initialDelay);

        ApplyImmersive(reason);
        immersiveRoutine = null;
    }

    private void ApplyImmersive(string reason)
    {
        try
        {
            HideNavigationBar();
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[IMMERSIVE] {reason} threw {e.GetType().Name}: {e.Message}");
        }
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private static void LogImmersive(string message)
    {
        Debug.Log($"[IMMERSIVE] {message}");
    }

    private void HideNavigationBar()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        if (activity == null) return;

        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            try
            {
                var window = activity.Call<AndroidJavaObject>("getWindow");
                if (window == null) return;

                int sdkInt = GetAndroidApiLevel();

                if (sdkInt >= 30)
                    HideBarsModern(window);
                else
                    HideBarsLegacy(window);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[IMMERSIVE] UI-thread call threw {e.GetType().Name}: {e.Message}");
            }
        }));
    }

    private static int GetAndroidApiLevel()
    {
        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return version.GetStatic<int>("SDK_INT");
        }
    }

    // ── Android 11+ (API 30+): WindowInsetsController path ───────────

    private static void HideBarsModern(AndroidJavaObject window)
    {
        window.Call("setDecorFitsSystemWindows", false);

        var controller = window.Call<AndroidJavaObject>("getInsetsController");
        if (controller == null)
        {
            Debug.LogError("[IMMERSIVE] getInsetsController returned null - window not attached yet?");
            return;
        }

        int statusNavType;
        using (var typesCls = new AndroidJavaClass("android.view.WindowInsets$Type"))
        {
            statusNavType = typesCls.CallStatic<int>("systemBars");
        }

        controller.Call("hide", statusNavType);
        controller.Call("setSystemBarsBehavior", BehaviorShowTransientBarsBySwipe);
    }

    // ── Android 10 (API 29) and below: legacy systemUiVisibility path ─

    private static void HideBarsLegacy(AndroidJavaObject window)
    {
        var decorView = window.Call<AndroidJavaObject>("getDecorView");
        if (decorView == null) return;

        const int immersiveSticky =
              0x00000002  // SYSTEM_UI_FLAG_HIDE_NAVIGATION
            | 0x00000004  // SYSTEM_UI_FLAG_FULLSCREEN
            | 0x00000100  // SYSTEM_UI_FLAG_LAYOUT_STABLE
            | 0x00000200  // SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION
            | 0x00000400  // SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN
            | 0x00001000; // SYSTEM_UI_FLAG_IMMERSIVE_STICKY

        decorView.Call("setSystemUiVisibility", immersiveSticky);
    }
}
