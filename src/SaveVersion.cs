/*
 * Stores the app version in global save data and compares the loaded value with the running build.
 * PrepString cuts a version at its first hyphen but leaves any version containing x whole.
 * IsCompatibleVersion is true for every build without an x, so only x builds need an exact match
 * with the stored string. CanContinueController relies on this check.
 */
using System;
using BRAVETOR.Levels;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class SaveVersion : MonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Stays null until a load or a global save sets it, so an x build with no stored version is
    /// incompatible.
    /// </summary>
    string saveVersionString;

    public static SaveVersion Instance;

    void Awake()
    {
        Instance = this;
    }

    public bool IsCompatibleVersion()
    {
        return !Application.version.Contains("x") || saveVersionString == PrepString(Application.version); //version with "x" is dev version
    }
    #region IWickedSaveable

    public string GetKey()
    {
        return "SaveVersion";
    }

    public static string PrepString(string text)
    {
        // Example: 1.2.3-beta becomes 1.2.3, while 1.2.x-dev stays unchanged.
        return text.Contains("x") ? text : text.Split("-")[0];
    }

    public JObject GetSavableDataGlobal()
    {
        //add save version
        var save = new JObject();
        // Saving also updates the in-memory value, so a check after a save compares against this
        // build.
        saveVersionString = PrepString(Application.version);
        save.Add("SaveVersionString", saveVersionString);
        return save;
    }

    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }

    public void FirstLoad()
    {
        if (WickedSaveManager.GetGlobalData(GetKey()).TryGetValue("SaveVersionString", out var tok))
        {
            saveVersionString = (string)tok;
        }
    }

    public void SlotLoad()
    {
    }

    /// <summary>
    /// Reads the same field as FirstLoad.
    /// </summary>
    public void LegacyLoad()
    {
        if (WickedSaveManager.GetGlobalData(GetKey()).TryGetValue("SaveVersionString", out var tok))
        {
            saveVersionString = (string)tok;
        }
    }
    #endregion
}
