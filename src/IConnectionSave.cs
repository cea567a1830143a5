using System.Collections;

/// <summary>
/// Client Side Saving Connection
/// </summary>
public interface IConnectionSave
{
    /// <summary>
    /// Async method to load a save
    /// </summary>
    IEnumerator Initialize();

    /// <summary>
    /// Loads the selected json string
    /// </summary>
    /// <param name="path">path string</param>
    /// <returns>the json string loaded</returns>
    Newtonsoft.Json.Linq.JObject Load(string path);

    /// <summary>
    /// Saved the selected Json string
    /// </summary>
    /// <param name="path">path string</param>
    /// <param name="saveData">the json string containing the save</param>
    void Save(string path, Newtonsoft.Json.Linq.JObject saveData);

    /// <summary>
    /// Check to see if the client is using cloud
    /// </summary>
    /// <returns>if client is using the cloud</returns>
    bool GetCloudState();

    /// <summary>
    /// Changes the cloud state on the client
    /// </summary>
    void SetCloudState(bool state);

    /// <summary>
    /// Obtains the current server time to check for the latest save
    /// </summary>
    /// <returns>the server time of the client</returns>
    uint GetServerTime();
}
