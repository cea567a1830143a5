using System.Collections.Generic;

namespace SavingSystem
{
    /// <summary>
    /// Fetch and Push exchange the same dictionary keys, so what Fetch writes Push must read back.
    /// GetKey separates this object's entry in the save. Values are stored as object, so Push must
    /// cast each value back to its type.
    /// </summary>
    public interface ISaveable
    {
        /// <summary>
        /// Fetches all the script variables that will be stored in the save file
        /// </summary>
        /// <returns>A dictionary with keys and variables that will be stored in the file</returns>
        Dictionary<string, object> Fetch();
        /// <summary>
        /// Feeds all the script with the data that will be taken from save file
        /// </summary>
        /// <param name="saveData">A dictionary with keys and variables that will be stored in the file</param>
        void Push(Dictionary<string, object> saveData);
        /// <summary>
        /// The key must stay stable, or earlier saves will not match it.
        /// </summary>
        string GetKey();
    }
}
