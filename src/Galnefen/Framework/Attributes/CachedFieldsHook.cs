using System.Runtime.CompilerServices;
using UnityEngine;

namespace Galnefen.Attributes
{
    /// <summary>
    /// Fills the [Cached] fields of every MonoBehaviour when Instantiate copies its object and right
    /// before its Awake, through the engine stand-in's hooks (a Unity editor would have filled and
    /// saved these fields in the prefab ahead). Installed when the game's assembly is loaded.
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
            PlayerLoopRunner.instantiated += clone =>
            {
                foreach (MonoBehaviour behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    CachedAttribute.Fill(behaviour);
                }
            };
        }
    }
}
