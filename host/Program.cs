using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the game from its boot scene and runs the frame loop until the main menu is open, the engine
    /// writing its log to the console as it goes. Exits 1 when an error or exception was logged or the main
    /// menu did not open within the frame limit.
    /// </summary>
    public static class Program
    {
        const int maxFrames = 1200;

        public static int Main(string[] args)
        {
            Exception failure = null;
            try
            {
                Boot.Start(Application.persistentDataPath);
                Boot.RunUntilSceneSetUp(maxFrames);
            }
            catch (Exception e)
            {
                failure = e;
            }
            if (failure == null && Boot.errors.Count == 0)
            {
                Console.WriteLine($"Main menu open after {Time.frameCount} frames.");
                return 0;
            }
            foreach (string error in Boot.errors) Console.Error.WriteLine(error);
            if (failure != null) Console.Error.WriteLine(failure);
            Console.Error.WriteLine($"The start failed: {Boot.errors.Count} error(s) logged{(failure != null ? ", then " + failure.GetType().Name : "")}.");
            return 1;
        }
    }
}
