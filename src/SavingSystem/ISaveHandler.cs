using System.Collections.Generic;

namespace SavingSystem
{
    /// <summary>
    /// Blueprint for any class that handles save creation
    /// </summary>
    internal interface ISaveHandler
    {
        /// <summary>
        /// Writes data to a file
        /// </summary>
        /// <param name="data">data to place into the file</param>
        /// <param name="fileName">path and name of the file</param>
        void Write(Dictionary<string, object> data, string fileName);
        /// <summary>
        /// Read a file
        /// </summary>
        /// <param name="fileName">path with the file name to read</param>
        /// <returns>dictionary with the file data</returns>
        Dictionary<string, object> Read(string fileName);

        /// <summary>
        /// Clears a file
        /// </summary>
        /// <param name="fileName">path with the file name to clear</param>
        void Clear(string fileName);
    }
}
