/*
 * Static entry point for saving and loading scene objects that implement ISaveable, each stored
 * under its own GetKey entry. All operations go through one handler that combines the local file
 * and the Steam cloud. Reads merge both sources with cloud values winning, and writes go to both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SavingSystem
{
    internal static class SaveSystem
    {
        private static readonly ISaveHandler saveHandler = new AllSaveHandler((ISaveHandler) new LocalSaveHandler(), (ISaveHandler) new CloudSaveHandler());

        public static void Save(string fileName = "data")
        {
            // Reading first makes saving a merge: keys of saveables that are not in the current
            // scene keep their stored values.
            Dictionary<string, object> data = saveHandler.Read(fileName);
            SaveSystem.Fetch(data, SaveSystem.GetAllSaveables());
            saveHandler.Write(data, fileName);
        }

        /// <summary>
        /// Updates only this saveable's entry and writes the other entries back unchanged.
        /// </summary>
        public static void Save(string fileName, ISaveable saveable)
        {
            Dictionary<string, object> data = saveHandler.Read(fileName);
            SaveSystem.Fetch(data, (IEnumerable<ISaveable>) new List<ISaveable>()
      {
        saveable
      });
            saveHandler.Write(data, fileName);
        }

        public static void Load(string fileName = "data")
        {
            SaveSystem.Apply(saveHandler.Read(fileName));
        }

        private static void Apply(IReadOnlyDictionary<string, object> data)
        {
            foreach (ISaveable saveableObject in SaveSystem.GetAllSaveables())
            {
                if (data.TryGetValue(saveableObject.GetKey(), out var val))
                    saveableObject.Push(val as Dictionary<string, object>);
            }
        }

        private static void Fetch(IDictionary<string, object> data, IEnumerable<ISaveable> saveables)
        {
            foreach (ISaveable saveable in saveables)
                data[saveable.GetKey()] = saveable.Fetch();
        }

        private static IEnumerable<ISaveable> GetAllSaveables()
        {
            // Inactive objects are included. The order is unsorted, so if two saveables share a
            // key, which one wins in Fetch is not fixed.
            foreach (UnityEngine.Object unityObject in Object.FindObjectsByType<MonoBehaviour>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                if (unityObject is ISaveable)
                    yield return (ISaveable)unityObject;
            }
        }
    }
}
