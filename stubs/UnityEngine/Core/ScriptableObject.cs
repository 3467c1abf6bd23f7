// Stand-in for the Unity engine: ScriptableObject, a data object outside any scene (Awake and OnEnable when created).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(so);
            so.name = "";
            PlayerLoopRunner.SendMessage(so, "Awake");
            PlayerLoopRunner.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
