using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of every test: a fresh engine world, the build's scene list and an empty save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PROGRAM_DATA_PATH", DataPath);
        // No test reaches the address the code names: without a stand-in server the calls are refused on this machine.
        Environment.SetEnvironmentVariable("DUEL_SERVER_URL", "http://127.0.0.1:9/KingDuel/Duel/");
        Engine.OnLog += Log.Add;
        // The build's version and a running Steam client, which a test may change.
        Application.version = "1.0.0";
        SteamManager.ClientRunning = true;
        Engine.Reset();
        Boot.ReloadDomain();
        Boot.SetBuildScenes();
    }

    /// <summary>
    /// Steps frames until done, for up to the given wall-clock seconds (server answers come in real time).
    /// </summary>
    protected static bool RunUntilReal(Func<bool> done, double seconds = 10)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done() && DateTime.UtcNow < end)
        {
            Engine.Step();
            System.Threading.Thread.Sleep(1);
        }
        return done();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Engine.OnLog -= Log.Add;
        // A download still finishing on another thread may write into the folder while it is deleted.
        for (int attempt = 0; attempt < 5 && Directory.Exists(DataPath); attempt++)
        {
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
                System.Threading.Thread.Sleep(200);
            }
        }
    }
}
