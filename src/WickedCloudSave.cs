/*
 * Steam Cloud side of the save system. Current-format global and per-slot saves are read and
 * written under fixed names through ConnectionManager.SaveConnection, which also holds the cloud
 * on/off state. The legacy path reads the older single "Save_1" file straight from Steam remote
 * storage, rewrites it, and tags the result so callers can tell a migrated load from a normal one.
 */
using System;
using System.Linq;
using UnityEngine;
using Steamworks;

using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

public class WickedCloudSave
{
    //this is here so the user can switch from one save system to the other, if this save is still detected, loads that and goes to new
    private const string legacyFileName = "Save_1";
    private const string globalSaveName = "GlobalSave";

    private string LocalFileName(int slot)
    {
        return $"LocalSave_{slot}";
    }

    public JObject LoadGlobalData()
    {
        // The legacy file is tried only when no GlobalSave is returned.
        return Load(globalSaveName) ?? LegacyLoad();
    }

    public JObject LoadLocalData(int slot)
    {
        return Load(LocalFileName(slot));
    }

    public void SaveGlobalData(JObject saveObject)
    {
        Save(globalSaveName, saveObject);
    }

    public void SaveLocalData(JObject saveObject, int slot)
    {
        Save(LocalFileName(slot), saveObject);
    }

    public void ClearLocalData(int slot)
    {
        if (!IsCloudEnabled()) { return; }

        // Deleted directly in Steam remote storage rather than through the connection, and only
        // when the cloud state is on.
        SteamRemoteStorage.FileDelete(LocalFileName(slot));
    }

    private JObject Load(string path)
    {
        return ConnectionManager.SaveConnection.Load(path);
    }

    private void Save(string path, JObject saveData)
    {
        ConnectionManager.SaveConnection.Save(path, saveData);
    }

    public static bool IsCloudEnabled()
    {
        return ConnectionManager.SaveConnection.GetCloudState();
    }

    public static void SetCloudState(bool state)
    {
        ConnectionManager.SaveConnection.SetCloudState(state);
    }

    public JObject LegacyLoad()
    {
        JObject JGlobalData = null;

        int size = 0;

        // Returns null, not a marker, when Steam is not initialized, the file is absent or cloud
        // saving is off.
        if (!SteamManager.Initialized || !SteamRemoteStorage.FileExists(legacyFileName)) { return null; }

        if (!IsCloudEnabled()) { return null; }


        //Read the file itself
        try
        {
            size = SteamRemoteStorage.GetFileSize(legacyFileName);

            // An empty file gives a zero-length buffer, so the parse below fails and, with size
            // still 0, the method returns null.
            byte[] SaveFile = new byte[size];

            SteamRemoteStorage.FileRead(legacyFileName, SaveFile, size);//Read the file into the char. directory

            // ASCII decoding turns any byte above 127 into '?', so only ASCII content comes
            // through unchanged.
            JGlobalData = JObject.Parse(Encoding.ASCII.GetString(SaveFile));//Use it to initialize the global data (which exists since it was made at the very beginning of the game)
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }


        if (JGlobalData == null)
        {
            JGlobalData = null;
        }

        if (JGlobalData != null)
        {
            Debug.Log("LEGACY CLOUD LOAD");

            // Written back before the flag is added, so the stored copy does not carry
            // "LegacyLoad"; Add throws if the data already holds that key.
            LegacySave(JGlobalData);

            JGlobalData.Add("LegacyLoad", true);
        }
        else if (size > 0)
        {
            Debug.Log("UNKOWN SAVE VERSION, TRYING ACHIEV SYNC");

            // A non-empty file that fails to parse yields this marker, with timestamp 0, instead
            // of null.
            JGlobalData = new JObject() { { "GigaLegacyLoad", true }, { "timestamp", 0} };
        }

        return JGlobalData;
    }

    public void LegacySave(JObject saveData)
    {
        if (!SteamManager.Initialized) { return; }

        if (!IsCloudEnabled()) { return; }


        string output = JsonConvert.SerializeObject(value: saveData, formatting: Formatting.Indented, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });

        byte[] output_bytes = Encoding.ASCII.GetBytes(output);

        SteamRemoteStorage.FileWrite(legacyFileName, output_bytes, output_bytes.Length);//Save the change
    }

    public void LegacyClearSave()
    {
        if (!IsCloudEnabled()) { return; }

        // Only the current-format files are removed; the legacy Save_1 file stays.
        SteamRemoteStorage.FileDelete(globalSaveName);

        SteamRemoteStorage.FileDelete(LocalFileName(1));
        SteamRemoteStorage.FileDelete(LocalFileName(2));
        SteamRemoteStorage.FileDelete(LocalFileName(3));

        Debug.Log("END CLOUD CLEAR");
    }

}
