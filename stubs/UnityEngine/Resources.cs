// Stand-in for Unity's UnityEngine.Resources: files under <app>/Resources as TextAssets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// LoadAll scans every non-.meta file under the Resources folder next to the app, keys each
    /// file by its relative path without the extension, and keeps the files whose key equals the
    /// path or lies inside it. An empty path keeps all of them. Each file is read once and is then
    /// reused from a cache.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, TextAsset> files = new Dictionary<string, TextAsset>();

        public static Object[] LoadAll(string path, Type systemTypeInstance) => Entries(Key(path), true).Where(systemTypeInstance.IsInstanceOfType).ToArray();

        internal static string Key(string path) => path.Replace('\\', '/').Trim('/');

        private static IEnumerable<Object> Entries(string key, bool folder)
        {
            var found = new SortedDictionary<string, Object>(StringComparer.Ordinal);
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(root))
            {
                foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                {
                    if (file.EndsWith(".meta")) continue;
                    string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                    string name = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    if (Matches(name, key, folder)) found[name] = FileAsset(file);
                }
            }
            return found.Values;
        }

        private static bool Matches(string name, string key, bool folder) => name == key || (folder && (key.Length == 0 || name.StartsWith(key + "/")));

        private static TextAsset FileAsset(string file)
        {
            if (!files.TryGetValue(file, out TextAsset asset))
            {
                files[file] = asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return asset;
        }
    }
}
