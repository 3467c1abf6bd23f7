using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Holds the game's settings. On Awake they are read from settings.json under
    /// Application.persistentDataPath onto a fresh state from the SettingsStateInitializer on the
    /// same object; when there is no such file (or it cannot be read) the fresh state, reset to
    /// its defaults, is written there. onChangedState is raised with the state on Start, once
    /// every listener has subscribed.
    /// </summary>
    public class SettingsController : MonoBehaviour
    {
        public static SettingsController I { get; private set; }

        public SettingsState state { get; private set; }

        public event Action<SettingsState> onChangedState;

        public static string settingsPath => Path.Combine(Application.persistentDataPath, "settings.json");

        void Awake()
        {
            I = this;
            state = Load();
        }

        void Start()
        {
            onChangedState?.Invoke(state);
        }

        void OnDestroy()
        {
            if (I == this)
            {
                I = null;
            }
        }

        SettingsState Load()
        {
            var fresh = Fresh();
            if (File.Exists(settingsPath))
            {
                try
                {
                    JsonConvert.PopulateObject(File.ReadAllText(settingsPath), fresh);
                    return fresh;
                }
                catch (JsonException e)
                {
                    Debug.LogWarning($"Settings file \"{settingsPath}\" could not be read, starting from defaults: {e.Message}");
                    fresh = Fresh();
                }
            }
            File.WriteAllText(settingsPath, JsonConvert.SerializeObject(fresh, Formatting.Indented));
            return fresh;
        }

        SettingsState Fresh()
        {
            var state = GetComponent<SettingsStateInitializer>().CreateFreshSettingsFile();
            state.ResetToDefaults();
            return state;
        }
    }
}
