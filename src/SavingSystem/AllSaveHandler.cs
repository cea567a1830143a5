/*
 * Composite save handler that passes each operation to every wrapped handler, in constructor
 * order.
 */
using System.Collections.Generic;

namespace SavingSystem
{
    internal class AllSaveHandler : ISaveHandler
    {
        private readonly ISaveHandler[] handlers;

        public AllSaveHandler(params ISaveHandler[] handlers)
        {
            this.handlers = handlers;
        }

        public void Clear(string fileName)
        {
            foreach (ISaveHandler handler in handlers)
                handler.Clear(fileName);
        }

        public Dictionary<string, object> Read(string fileName)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            foreach (ISaveHandler handler in handlers)
            {
                // Reads are merged key by key, so a later handler's value wins: local {a:1, b:2}
                // then cloud {b:3} gives {a:1, b:3}.
                foreach (KeyValuePair<string, object> keyValuePair in handler.Read(fileName))
                    dictionary[keyValuePair.Key] = keyValuePair.Value;
            }
            return dictionary;
        }

        /// <summary>
        /// An exception from one handler propagates out and skips the handlers after it.
        /// </summary>
        public void Write(Dictionary<string, object> data, string fileName)
        {
            foreach (ISaveHandler handler in handlers)
                handler.Write(data, fileName);
        }
    }
}
