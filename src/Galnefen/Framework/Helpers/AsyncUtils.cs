using System;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Helpers for tasks that run on the frame loop: starting a task without awaiting it while
    /// still logging its exceptions, and awaitable waits.
    /// </summary>
    public static class AsyncUtils
    {
        /// <summary>Starts the task now and lets it run on, logging an exception it ends with.</summary>
        public static async void FireAndForget(Func<Task> start)
        {
            try
            {
                await start();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>Completes on the first frame update where condition is true.</summary>
        public static async Task WaitUntil(Func<bool> condition)
        {
            await Await.Until(condition);
        }

        /// <summary>Completes once the given game-time seconds have passed.</summary>
        public static async Task WaitForSeconds(float seconds)
        {
            await Await.Seconds(seconds);
        }

        /// <summary>Logs the exception; a cancelled task is not an error and is ignored.</summary>
        public static void HandleException(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return;
            }
            Debug.LogException(e);
        }
    }
}
