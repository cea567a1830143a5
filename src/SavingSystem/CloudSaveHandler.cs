/*
 * Stores save dictionaries as files in Steam Remote Storage, turned into bytes through
 * ConversionUtils. While SteamManager is not initialized, Write and Clear do nothing, Read returns
 * an empty dictionary and Exists returns false.
 */
using Steamworks;
using System.Collections.Generic;
using Utils;

namespace SavingSystem
{
    internal class CloudSaveHandler : ISaveHandler
    {
        public void Write(Dictionary<string, object> data, string fileName)
        {
            if (!SteamManager.Initialized)
                return;

            byte[] bytes = ConversionUtils.GetBytes(data);
            SteamRemoteStorage.FileWrite(fileName, bytes, bytes.Length);
        }

        public Dictionary<string, object> Read(string fileName)
        {
            // A missing file reads as an empty dictionary, the same result as having no Steam
            // connection.
            if (!SteamManager.Initialized || !SteamRemoteStorage.FileExists(fileName))
                return new Dictionary<string, object>();

            // The buffer is sized from the stored file size, so FileRead fills it in one call. The
            // cast below throws InvalidCastException if the deserialized object is another type.
            int fileSize = SteamRemoteStorage.GetFileSize(fileName);
            byte[] bytes = new byte[fileSize];
            SteamRemoteStorage.FileRead(fileName, bytes, fileSize);

            return (Dictionary<string, object>)ConversionUtils.GetObject(bytes);
        }

        public void Clear(string fileName)
        {
            if (!SteamManager.Initialized)
                return;

            SteamRemoteStorage.FileDelete(fileName);
        }

        public bool Exists(string fileName)
        {
            if (!SteamManager.Initialized)
                return false; 

            return SteamRemoteStorage.FileExists(fileName);
        }

        public int Quantity()
        {
            return SteamRemoteStorage.GetFileCount();
        }
    }
}
