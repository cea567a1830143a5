/*
 * Keeps one campaign save object in memory and writes it to a file as JSON through Newtonsoft. The
 * first GetProgress reads the file or builds new data, caches it, and writes it straight back, so
 * the file exists after that call. Later calls return the cached object, and SaveProgress replaces
 * the cache before writing.
 */
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance;

    private bool loadFailure;

    private const string savesFolder = "Saves";
    private const string saveFileName = "campaign1.bin";

    CampaignSaveData currentData { get; set; }

    private static string GetPath()
    {
        // Resolves to the persistent data folder, then Saves, then campaign1.bin.
        return Path.Combine(Application.persistentDataPath, savesFolder, saveFileName);
    }

    private static string GetDirectoryPath()
    {
        return Path.GetDirectoryName(GetPath());
    }

    private static string GetDirectory()
    {
        return Path.Combine(Application.persistentDataPath, savesFolder);
    }

    private void Awake()
    {
        // Keeps the first instance across scene loads and destroys any later duplicate's whole
        // GameObject.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    string NewFileName()
    {
        // The timestamp goes down to ten-thousandths of a second, so two calls only share a name
        // if they fall within the same tick of that precision.
        return "Save_1_" + System.DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".king";
    }

    public IEnumerator Test()
    {
        print(NewFileName());
        yield return new WaitForSeconds(2f);
        print(NewFileName());
    }

    public CampaignSaveData GetProgress()
    {
        if (currentData != null) return currentData;
        currentData = GetLocalOrNewData();
        // Writes the freshly loaded or created data straight back, so the file exists from the
        // first call onward.
        ForceSave();
        return currentData;
    }

    public void SaveProgress(CampaignSaveData newData)
    {
        currentData = newData;
        Directory.CreateDirectory(GetDirectoryPath());
        // FileMode.Create truncates any existing file, so each save fully replaces the previous
        // one.
        FileStream file = new FileStream(GetPath(), FileMode.Create);
        try
        {
            using (StreamWriter writer = new StreamWriter(file))
            {
                writer.Write(JsonConvert.SerializeObject(newData));
            }
        }
        catch (System.Exception e)
        {
            // Write errors are only printed; the cache already holds newData even if the file
            // write failed.
            System.Console.WriteLine(e);
        }
        finally
        {
            file.Close();
        }
    }

    static CampaignSaveData GetLocalOrNewData()
    {
        if (!File.Exists(GetPath()))
        {
            return new CampaignSaveData();
        }

        FileStream file = new FileStream(GetPath(), FileMode.Open);
        try
        {
            using (StreamReader reader = new StreamReader(file))
            {
                // A file holding JSON null also falls back to fresh data, as does any read or
                // parse exception below.
                return JsonConvert.DeserializeObject<CampaignSaveData>(reader.ReadToEnd()) ?? new CampaignSaveData();
            }
        }
        catch (System.Exception e)
        {
            System.Console.WriteLine(e);
            return new CampaignSaveData();
        }
        finally
        {
            file.Close();
        }
    }

    public void ForceSave()
    {
        SaveProgress(currentData);
    }
}

[System.Serializable] class PleaseWork
{
    public string Aux1;
    public string Aux2;
}
