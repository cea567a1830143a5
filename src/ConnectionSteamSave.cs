/*
 * Stores JSON save data in Steam Remote Storage. Load and Save both require Steam to be
 * initialized and cloud saving to be on for both the account and the app; otherwise Load returns
 * null and Save does nothing. Text is converted to and from bytes as ASCII in both directions.
 * GetServerTime prefers Steam's clock and falls back to the local clock.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Globalization;
using System.Text;
using Steamworks;
using UnityEngine;

public class ConnectionSteamSave : IConnectionSave
{
    public IEnumerator Initialize()
    {
        yield break;
    }

    public JObject Load(string path)
    {
        if (!SteamManager.Initialized) return null;
        if (!SteamRemoteStorage.FileExists(path)) return null;

        // The file is not read when cloud is off, even if it exists, so callers get null and not
        // stale cloud data.
        if (!GetCloudState()) return null;

        try
        {
            // Reads the whole file in one call, sized from the reported file size.
            int fileSize = SteamRemoteStorage.GetFileSize(path);
            byte[] byteData = new byte[fileSize];

            SteamRemoteStorage.FileRead(path, byteData, fileSize);

            string fileData = Encoding.ASCII.GetString(byteData);

            return JObject.Parse(fileData);
        }
        catch (System.Exception ex)
        {
            // Read or parse failures are logged and reported as null, the same result as a missing
            // file.
            Debug.LogError(ex);
            return null;
        }
    }

    public void Save(string path, JObject saveData)
    {
        if (!SteamManager.Initialized) return;
        if (!GetCloudState()) return;

        // The invariant culture keeps number formatting the same on every machine.
        string serializedData = JsonConvert.SerializeObject
        (
            saveData, 
            Formatting.Indented, 
            new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture }
        );

        byte[] dataAsBytes = Encoding.ASCII.GetBytes(serializedData);

        SteamRemoteStorage.FileWrite(path, dataAsBytes, dataAsBytes.Length);
    }

    public bool GetCloudState()
    {
        // Both the account-level and the app-level cloud switch must be on.
        return SteamManager.Initialized && SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp();
    }

    public void SetCloudState(bool state)
    {
        if (!SteamManager.Initialized) return;
        // Only the app-level switch is changed; the account-level setting is not touched, so
        // GetCloudState can still read false after passing true.
        SteamRemoteStorage.SetCloudEnabledForApp(state);
    }

    public uint GetServerTime()
    {
        if (SteamManager.Initialized) 
        {
            return Steamworks.SteamUtils.GetServerRealTime(); 
        }

        return (uint)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond);
    }
}
