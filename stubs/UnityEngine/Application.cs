// Stand-in for Unity's UnityEngine.Application: data folder, version, platform flags and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity's, the path may come from an environment variable, and each read
                // creates the folder.
                string path = Environment.GetEnvironmentVariable("PROGRAM_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version { get; set; } = "1.0.0";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static int targetFrameRate { get; set; } = -1;

        // The version is the build's, not the run's: it stays.
        internal static void Reset() => targetFrameRate = -1;

        public static void Quit() => Engine.RequestQuit();
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }
}
