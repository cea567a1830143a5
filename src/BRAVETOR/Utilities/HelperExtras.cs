using System.Collections;
using UnityEngine;

namespace BRAVETOR.Utilities
{
    /// <summary>
    /// Static game-feel helpers (pause, slow motion, camera shake). Timed effects run on a hidden
    /// object made on first use.
    /// </summary>
    public static class HelperExtras
    {
        private const float ShakeScale = 0.1f;

        private static Runner runner;
        private static Coroutine slowRoutine;
        private static Coroutine shakeRoutine;
        private static Transform shakenCamera;
        private static Vector3 shakeOrigin;

        public static bool GameIsPaused { get; private set; }

        private class Runner : MonoBehaviour
        {
        }

        private static Runner TimedRunner
        {
            get
            {
                if (!runner)
                {
                    runner = new GameObject("HelperExtras").AddComponent<Runner>();
                    Object.DontDestroyOnLoad(runner.gameObject);
                }

                return runner;
            }
        }

        public static void Pause()
        {
            GameIsPaused = true;
            UnityEngine.Time.timeScale = 0f;
        }

        public static void Unpause()
        {
            GameIsPaused = false;
            UnityEngine.Time.timeScale = 1f;
        }

        /// <summary>
        /// Runs the game at timeScale for duration real seconds; a pause meanwhile keeps the game
        /// stopped.
        /// </summary>
        public static void Slow(float timeScale, float duration)
        {
            if (GameIsPaused) return;
            if (slowRoutine != null && runner) runner.StopCoroutine(slowRoutine);
            UnityEngine.Time.timeScale = timeScale;
            slowRoutine = TimedRunner.StartCoroutine(SlowRoutine(duration));
        }

        private static IEnumerator SlowRoutine(float duration)
        {
            yield return new WaitForSecondsRealtime(duration);
            slowRoutine = null;
            if (!GameIsPaused) UnityEngine.Time.timeScale = 1f;
        }

        /// <summary>
        /// Shakes the main camera around its position, fading out over duration; frequency is how
        /// many times per second it jumps to a new offset (times 10). Off when screenshake is disabled.
        /// </summary>
        public static void Shake(float amplitude, float frequency, float duration)
        {
            if (!GlobalOptions.Screenshake || !Camera.main) return;
            StopShake();
            shakenCamera = Camera.main.transform;
            shakeOrigin = shakenCamera.localPosition;
            shakeRoutine = TimedRunner.StartCoroutine(ShakeRoutine(amplitude, frequency, duration));
        }

        private static IEnumerator ShakeRoutine(float amplitude, float frequency, float duration)
        {
            float interval = 1f / Mathf.Max(frequency * 10f, 0.01f);
            float elapsed = 0f;
            float nextJump = 0f;
            while (elapsed < duration && shakenCamera)
            {
                if (elapsed >= nextJump)
                {
                    float strength = amplitude * ShakeScale * (1f - elapsed / duration);
                    shakenCamera.localPosition = shakeOrigin + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * strength;
                    nextJump += interval;
                }

                yield return null;
                elapsed += UnityEngine.Time.deltaTime;
            }

            shakeRoutine = null;
            StopShake();
        }

        private static void StopShake()
        {
            if (shakeRoutine != null && runner) runner.StopCoroutine(shakeRoutine);
            shakeRoutine = null;
            if (shakenCamera) shakenCamera.localPosition = shakeOrigin;
            shakenCamera = null;
        }

        public static bool IsInsideCameraViewport(this Vector3 position)
        {
            Camera camera = Camera.main;
            if (!camera) return false;
            Vector3 viewport = camera.WorldToViewportPoint(position);
            return viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
        }

        /// <summary>
        /// Point on the unit circle at the given angle in degrees, counterclockwise from +X.
        /// </summary>
        public static Vector2 GetNormalizedCircularPosition(float degrees)
        {
            float radians = degrees * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
        }
    }
}
