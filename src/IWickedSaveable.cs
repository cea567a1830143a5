using Newtonsoft.Json.Linq;

public interface IWickedSaveable
{
    /// <summary>
    /// The key identifies this object's data in a save.
    /// </summary>
    string GetKey();
    /// <summary>
    /// Loader from the legacy binformatter string save
    /// </summary>
    void LegacyLoad();
    /// <summary>
    /// Loader from a default save file (user does not have a save file yet)
    /// </summary>
    void FirstLoad();
    /// <summary>
    /// Loads from the selected slot.
    /// </summary>
    void SlotLoad();

    /// <summary>
    /// Four separate payloads: global or local, each either persistent or for the current run only.
    /// </summary>
    JObject GetSavableDataGlobal();
    JObject GetSavableDataGlobalRun();
    JObject GetSavableDataLocal();
    JObject GetSavableDataLocalRun();

}
