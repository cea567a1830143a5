/*
 * Saves dictionaries as BinaryFormatter files under the application's persistent data folder. A
 * missing file reads as empty, and clearing it does nothing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

namespace SavingSystem
{
    internal class LocalSaveHandler : ISaveHandler
    {
        public void Write(Dictionary<string, object> data, string fileName)
        {
            // CreateDirectory does nothing if the Saves folder already exists. FileMode.Create
            // then replaces any earlier file of the same name.
            Directory.CreateDirectory(Path.GetDirectoryName(GetFullPath(fileName)));
            using (FileStream fileStream = File.Open(GetFullPath(fileName), FileMode.Create))
            {
                new BinaryFormatter().Serialize(fileStream, data);
            }
        }

        public Dictionary<string, object> Read(string fileName)
        {
            string fullPath = GetFullPath(fileName);
            if (!File.Exists(fullPath))
                return new Dictionary<string, object>();
            using (FileStream fileStream = File.Open(fullPath, FileMode.Open))
            {
                // The cast throws InvalidCastException if the file holds another type.
                return (Dictionary<string, object>)new BinaryFormatter().Deserialize(fileStream);
            }
        }

        public void Clear(string fileName)
        {
            string fullPath = GetFullPath(fileName);
            if (!File.Exists(fullPath))
                return;
            File.Delete(fullPath);
        }

        private static string GetFullPath(string fileName)
        {
            // For fileName "data" the path is persistentDataPath/Saves/data.king.
            return Path.Combine(Application.persistentDataPath, "Saves", fileName + ".king");
        }
    }
}
