/*
 * Chooses between two save handlers with a condition that is checked again on every call. While
 * the condition holds, writes and clears go first to the success handler, whose exceptions are
 * logged and swallowed, and then also to the failed handler. Reads prefer the success handler and
 * fall back to the failed one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SavingSystem
{
    internal class ConditionalCompositeSaveHandler : ISaveHandler
    {
        private readonly Func<bool> conditionCallback;
        private readonly ISaveHandler successHandler;
        private readonly ISaveHandler failedHandler;

        public ConditionalCompositeSaveHandler(
            Func<bool> conditionCallback,
            ISaveHandler successHandler,
            ISaveHandler failedHandler)
        {
            this.conditionCallback = conditionCallback;
            this.successHandler = successHandler;
            this.failedHandler = failedHandler;
        }

        private ISaveHandler GetHandler()
        {
            return conditionCallback.Invoke() ? successHandler : failedHandler;
        }

        public void Write(Dictionary<string, object> data, string fileName)
        {
            // This block does not return, so the failed handler receives every write. That keeps
            // it a full copy whether or not the success handler worked.
            if (conditionCallback.Invoke())
            {
                try
                {
                    successHandler.Write(data, fileName);
                }
                catch(Exception)
                {
                    Debug.Log("Failed to write to cloud");
                }
            }
            failedHandler.Write(data, fileName);
        }

        public Dictionary<string, object> Read(string fileName)
        {
            if (conditionCallback.Invoke())
            {
                try
                {
                    var cloudData = successHandler.Read(fileName);
                    // An empty result is treated like an error. If the success handler has no data
                    // under this name, the read falls back to the failed handler's copy.
                    if (cloudData.Count == 0)
                        throw new Exception();

                    return cloudData;
                }
                catch (Exception)
                {
                    Debug.Log("Cloud vazia");
                }
            }
            return failedHandler.Read(fileName);
        }

        public void Clear(string fileName)
        {
            if (conditionCallback.Invoke())
            {
                try
                {
                    successHandler.Clear(fileName);
                }
                catch(Exception)
                {
                    Debug.Log("Failed to clear cloud");
                }
            }
            failedHandler.Clear(fileName);
        }
    }

}
