using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would: the scene list, the boot scene, then frames until Application.Quit or Ctrl+C.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool stop = false;
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop = true;
        };
        Engine.OnLog += Console.WriteLine;
        Boot.SetBuildScenes();
        Boot.BuildBootScene();
        long frameTicks = (long)(Engine.FrameTime * TimeSpan.TicksPerSecond);
        while (!stop && !Engine.QuitRequested)
        {
            long start = DateTime.UtcNow.Ticks;
            Engine.Step();
            long rest = frameTicks - (DateTime.UtcNow.Ticks - start);
            if (rest > 0)
            {
                Thread.Sleep(TimeSpan.FromTicks(rest));
            }
        }
        // Closing the game (Ctrl+C) quits it as closing its window would: OnApplicationQuit runs.
        Application.Quit();
        return 0;
    }
}
