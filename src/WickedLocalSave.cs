/*
 * Keeps JSON saves on local disk under persistentDataPath/Saves: global saves sit in that folder
 * and each of three slots has its own "Save Slot N" subfolder, every file named with a
 * caller-supplied timestamp. Each public operation first calls PrepareDirectories, which creates
 * the folders and fills saveSlots; saves and loads then call CleanDirectories so only the three
 * newest files of each kind remain. Outside the editor, saved text goes through SimpleEncrypt, and
 * loads accept both plain and encrypted files. When no current global save parses, older "Save_1_"
 * files are read, copied into a LegacySaves folder and returned with a flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

public class WickedLocalSave
{
    private const string savesFolderID = "Saves";
    private const string historyFolderID = "History";
    private const string legacyFolderID = "LegacySaves";

    private const string fileFormat = ".king";

    private const string globalFilePrefix = "GlobalSave_";
    private const string localFilePrefix = "LocalSave_";

    //this is some dirty ass security shit, be careful if you alter
    private bool encryption;

    /// <summary>
    /// Set after the first unencrypted save so SaveLocalData's error is logged at most once per
    /// instance.
    /// </summary>
    private bool encryptionWarningGiven;

    //should be set on first run
    private DirectoryInfo mainDirectory;

    /// <summary>
    /// Index s holds the folder for slot s + 1, so slot numbers 1 to 3 are read as saveSlots[slot -
    /// 1].
    /// </summary>
    private List<DirectoryInfo> saveSlots = new List<DirectoryInfo>();

    public WickedLocalSave()
    {

        // Editor runs keep files as readable JSON; every other build encrypts.
        if (!Application.isEditor)
        {
            encryption = true;
        }
    }

    private string GetMainDirectory()
    {
        return Path.Combine(Application.persistentDataPath, savesFolderID);
    }

    private string GetSlotDirectory(int slot)
    {
        return Path.Combine(GetMainDirectory(), SaveSloteFolderID(slot));
    }

    private string GetLegacyDirectory()
    {
        return Path.Combine(Application.persistentDataPath, legacyFolderID);
    }

    private string NewLegacyFileName(string timestamp)
    {
        return $"LegacySave_{timestamp}{fileFormat}";
    }

    private string GlobalFileName(string timestamp)
    {
        return $"{globalFilePrefix}{timestamp}{fileFormat}";
    }

    private string LocalFileName(string timestamp, int slot)
    {
        return $"{localFilePrefix}{slot}_{timestamp}{fileFormat}";
    }

    private string SaveSloteFolderID(int slot)
    {
        return $"Save Slot {slot}";
    }

    private void PrepareDirectories()
    {
        mainDirectory = new DirectoryInfo(GetMainDirectory());

        if (!mainDirectory.Exists)
        {
            mainDirectory.Create();
        }

        DirectoryInfo[] subDirectories = mainDirectory.GetDirectories();

        //Make history
        if (subDirectories.FirstOrDefault(x => x.Name == historyFolderID) == null)
        {
            mainDirectory.CreateSubdirectory(historyFolderID);
        }


        // The list grows on the first call and is overwritten in place on later ones, so it stays
        // at three entries.
        for (int s = 0; s < 3; s++)
        {
            string slotID = SaveSloteFolderID(s + 1);

            //Make save slots
            DirectoryInfo saveSlot = subDirectories.FirstOrDefault(x => x.Name == slotID);

            if (saveSlot == null)
            {
                saveSlot = mainDirectory.CreateSubdirectory(slotID);
            }

            if (saveSlots.Count < s + 1)
            {
                saveSlots.Add(saveSlot);
            }
            else
            {
                saveSlots[s] = saveSlot;
            }
        }

    }

    private void CleanDirectories()
    {
        PrepareDirectories();

        //keep only the newest 3
        List<FileInfo> fileList = mainDirectory.GetFiles($"{globalFilePrefix}*{fileFormat}").OrderByDescending(fileInfo => fileInfo.Name).ToList();

        // Files from index 3 on are deleted, so with five global saves the two with the lowest
        // timestamps go; name order is time order only if every timestamp has the same width.
        for (int i = 3; i < fileList.Count; i++)
        {
            File.Delete(fileList[i].FullName);
        }


        for (int s = 0; s < saveSlots.Count; s++)
        {
            // For slot 1 this matches "LocalSave_1_*.king" inside "Save Slot 1".
            fileList = saveSlots[s].GetFiles(LocalFileName("*", s + 1)).OrderByDescending(fileInfo => fileInfo.Name).ToList();

            for (int i = 3; i < fileList.Count; i++)
            {
                File.Delete(fileList[i].FullName);
            }
        }

    }

    public void SaveGlobalData(JObject globalSaveData, string timestamp)
    {
        PrepareDirectories();

        string serializedSave = JsonConvert.SerializeObject(value: globalSaveData, formatting: Formatting.Indented, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });

        if (encryption)
        {
            serializedSave = new SimpleEncrypt().Encrypt(serializedSave);
        }
        else if (!encryptionWarningGiven)
        {
            encryptionWarningGiven = true;
        }

        string savePath = Path.Combine(GetMainDirectory(), GlobalFileName(timestamp));

        try
        {
            File.WriteAllText(savePath, serializedSave);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }


        CleanDirectories();
    }

    public void SaveLocalData(JObject localSaveData, int slot, string timestamp)
    {
        PrepareDirectories();

        // Null or empty data writes nothing and skips the trim, so existing slot files stay as
        // they are.
        if (localSaveData == null || localSaveData.IsNullOrEmpty()) { return; }

        string serializedSave = JsonConvert.SerializeObject(value: localSaveData, formatting: Formatting.Indented, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });


        if (encryption)
        {
            serializedSave = new SimpleEncrypt().Encrypt(serializedSave);
        }
        else if (!encryptionWarningGiven)
        {
            Debug.LogError("TURN ON ENCRYPTION");
            encryptionWarningGiven = true;
        }



        // The path comes from the slot number directly, so a slot outside 1 to 3 names a folder
        // PrepareDirectories never made, and the write failure is only logged.
        string savePath = Path.Combine(GetSlotDirectory(slot), LocalFileName(timestamp, slot));

        try
        {
            File.WriteAllText(savePath, serializedSave);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        CleanDirectories();
    }

    public JObject LoadGlobalData()
    {
        PrepareDirectories();

        // Newest first; the first file that reads and parses wins, and each failure is logged
        // before the next older file is tried.
        List<FileInfo> fileList = mainDirectory.GetFiles(GlobalFileName("*")).OrderByDescending(fileInfo => fileInfo.Name).ToList();

        JObject JGlobalData = null;

        foreach (FileInfo fileInfo in fileList)
        {
            try
            {
                string content = File.ReadAllText(fileInfo.FullName);
                try
                {
                    JGlobalData = JObject.Parse(content);
                }
                catch (Exception)
                {
                    // A plain parse is tried first and decryption only on failure, so files
                    // written with or without encryption both load.
                    JGlobalData = JObject.Parse(new SimpleEncrypt().Decrypt(content));
                }
                break;//everything works, cut bad loops
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        // Runs whether or not a load succeeded, trimming each kind to three files.
        CleanDirectories();

        

        if (JGlobalData == null)
        {
            // Reached only when no current global save parses, and LegacyLoad may still return
            // null.
            JGlobalData = LegacyLoad();
        }

        return JGlobalData;
    }

    public JObject LoadLocalData(int slot)
    {
        PrepareDirectories();

        // A slot outside 1 to 3 throws here, before any file is touched.
        List<FileInfo> fileList = saveSlots[slot - 1].GetFiles(LocalFileName("*", slot)).OrderByDescending(fileInfo => fileInfo.Name).ToList();

        JObject JLocalData = null;

        foreach (FileInfo fileInfo in fileList)
        {
            try
            {
                string content = File.ReadAllText(fileInfo.FullName);

                try
                {
                    JLocalData = JObject.Parse(content);
                }
                catch (Exception)
                {
                    JLocalData = JObject.Parse(new SimpleEncrypt().Decrypt(content));
                }

                //everything works, cut bad loops
                break;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        CleanDirectories();



        if (JLocalData == null)
        {
            // A slot with no readable file yields an empty object, never null.
            JLocalData = new JObject();
        }

        SaveScreen.currentSave = slot;

        return JLocalData;
    }

    public void ClearLocalData(int slot)
    {
        PrepareDirectories();

        // Every file of the slot is removed, not just those beyond the newest three; the folder
        // itself stays.
        List<FileInfo> fileList = saveSlots[slot - 1].GetFiles(LocalFileName("*", slot)).ToList();

        for (int i = 0; i < fileList.Count; i++)
        {
            File.Delete(fileList[i].FullName);
        }
    }

    public void ClearAll()
    {
        // mainDirectory is set only by PrepareDirectories, so an earlier call must have run it.
        // Everything under Saves, slot folders and History included, is removed, while LegacySaves
        // sits outside and is kept.
        Directory.Delete(path: mainDirectory.FullName, recursive: true);
    }

    JObject LegacyLoad()
    {
        PrepareDirectories();

        DirectoryInfo savesDirectory = new DirectoryInfo(GetMainDirectory());

        if (!savesDirectory.Exists) { return null; }

        // Same folder and name pattern that TestJSON.SaveDebug writes to.
        List<FileInfo> fileList = savesDirectory.GetFiles("Save_1_*.king").OrderByDescending(fileInfo => fileInfo.Name).ToList();

        JObject JGlobalData = null;

        foreach (FileInfo fileInfo in fileList)
        {
            try
            {
                string content = File.ReadAllText(fileInfo.FullName);

                try
                {
                    JGlobalData = JObject.Parse(content);
                }
                catch (Exception)
                {
                    JGlobalData = JObject.Parse(new SimpleEncrypt().Decrypt(content));
                }

                //everything works, cut bad loops
                break;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        

        if (JGlobalData == null)
        {
            JGlobalData = null;
        }

        if (JGlobalData != null)
        {
            Debug.Log("LEGACY LOCAL LOAD");

            // The copy goes to LegacySaves as plain JSON before the flag is added, so the copy
            // lacks "LegacyLoad".
            LegacySave(JGlobalData);

            JGlobalData.Add("LegacyLoad", true);
        }
        else if (fileList.Count > 0)
        {
            Debug.Log("UNKOWN SAVE VERSION, TRYING ACHIEV SYNC");

            // Matching files exist but none parsed, so callers get this marker instead of null.
            JGlobalData = new JObject() { { "GigaLegacyLoad", true }, { "timestamp", 0 } };
        }

        return JGlobalData;
    }

    public void LegacySave(JObject saveData)
    {
        string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff");

        PrepareDirectories();

        DirectoryInfo legacySaveDirectory = new DirectoryInfo(GetLegacyDirectory());

        if (!legacySaveDirectory.Exists)
        {
            legacySaveDirectory.Create();
        }

        string serializedSave = JsonConvert.SerializeObject(value: saveData, formatting: Formatting.Indented, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });

        string savePath = Path.Combine(GetLegacyDirectory(), NewLegacyFileName(timestamp));

        try
        {
            File.WriteAllText(savePath, serializedSave);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public void LegacyClearSave()
    {
        PrepareDirectories();

        DirectoryInfo savesDirectory = new DirectoryInfo(GetMainDirectory());

        if (!savesDirectory.Exists) { return; }

        // Only the legacy "Save_1_" files in Saves survive; every other file there and every
        // subfolder, including the ones PrepareDirectories just made, is deleted.
        var fileListKeep = savesDirectory.GetFiles("Save_1_*.king").Select(x => x.Name);

        var filesToDelete = savesDirectory.GetFiles().Where(x => !fileListKeep.Contains(x.Name));

        foreach (FileInfo file in filesToDelete)
        {
            file.Delete();
        }

        var dirs = savesDirectory.GetDirectories();

        foreach (DirectoryInfo dir in dirs)
        {
            dir.Delete(true);
        }
        

        Debug.Log("END LOCAL CLEAR");
    }

}
