/*
 * Editor-only round trip of a sample save through disk, run from the component's context menu.
 * SaveDebug builds a small fixed JObject and writes it as indented JSON to a timestamped file in
 * the Saves folder under persistentDataPath. LoadDebug reads back the newest file of that name
 * pattern that parses, then logs three of its values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Steamworks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

public class TestJSON : MonoBehaviour
{
    private const string savesFolder = "Saves";
    private const string savesFilePrefix = "Save_1_";

    private const string savesFileFormat = ".king";

    private string GetDirectory()
    {
        return Path.Combine(Application.persistentDataPath, savesFolder);
    }

    private string NewFileName(string timestamp)
    {
        return $"{savesFilePrefix}{timestamp}{savesFileFormat}";
    }

    [ContextMenu("Save")]
    public void SaveDebug()
    {
        DirectoryInfo savesDirectory = new DirectoryInfo(GetDirectory());

        if (!savesDirectory.Exists)
        {
            savesDirectory.Create();
        }

        JArray collectibles = new JArray() { 1, 2, 3 };

        JObject inventoryDict = new JObject() { { "dict_int", 123 }, { "dict_str", "abc" } };

        JObject globalData = new JObject()
        {
            { "int", 123 },
            { "str", "abc" },
            { "list", collectibles },
            { "dict", inventoryDict }
        };



        // Eighteen fixed-width digits, most significant first, so an ordinal sort of the file
        // names is also a time sort, which LoadDebug's descending order relies on.
        string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff");

        // InvariantCulture keeps number formatting independent of the player's locale.
        string serializedSave = JsonConvert.SerializeObject(value: globalData, formatting: Formatting.Indented, new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture });

        string savePath = Path.Combine(GetDirectory(), NewFileName(timestamp));

        try
        {
            File.WriteAllText(savePath, serializedSave);
        }
        catch (Exception e)
        {
            // A failed write is only logged, and "End Save" below still prints.
            Debug.LogError(e.ToString());
        }

        Debug.Log("End Save");
    }

    [ContextMenu("Load")]
    public void LoadDebug()
    {
        DirectoryInfo savesDirectory = new DirectoryInfo(GetDirectory());

        if (!savesDirectory.Exists) { return; }

        // Newest file first; an unreadable or unparseable file is logged and the next older one is
        // tried, and the break stops at the first that parses.
        List<FileInfo> fileList = savesDirectory.GetFiles($"{savesFilePrefix}*{savesFileFormat}").OrderByDescending(fileInfo => fileInfo.Name).ToList();

        JObject JGlobalData = null;

        foreach (FileInfo fileInfo in fileList)
        {
            Debug.Log(fileInfo.FullName);

            try
            {
                string content = File.ReadAllText(fileInfo.FullName);

                JGlobalData = JObject.Parse(content);
                break;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        if (JGlobalData == null) { return; }

        // With the sample written by SaveDebug this logs 2, then 123 and abc.
        Debug.Log(JGlobalData["list"][1]);

        Debug.Log(JGlobalData["dict"]["dict_int"]);
        Debug.Log(JGlobalData["dict"]["dict_str"]);

    }
}
