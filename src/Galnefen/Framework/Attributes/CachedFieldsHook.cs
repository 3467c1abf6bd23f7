using System.Runtime.CompilerServices;
using UnityEngine;

namespace Galnefen.Attributes
{
    /// <summary>
    /// Fills the [Cached] fields of every MonoBehaviour right before its Awake, through the engine
    /// stand-in's hook that runs before each Awake message (a Unity editor would have filled and
    /// saved these fields ahead). Installed when the game's assembly is loaded.
    /// </summary>
    static class CachedFieldsHook
    {
        [ModuleInitializer]
        internal static void Install()
        {
            PlayerLoopRunner.beforeAwake += component =>
            {
                if (component is MonoBehaviour behaviour)
                {
                    CachedAttribute.Fill(behaviour);
                }
            };
        }
    }
}
