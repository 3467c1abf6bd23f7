using System;
using System.Reflection;

namespace Galnefen
{
    /// <summary>
    /// A block of settings: public fields, saved as JSON by the SettingsController. A block may
    /// hold other blocks (BaseSettings holds graphics and audio).
    /// </summary>
    [Serializable]
    public class SettingsState
    {
        /// <summary>
        /// Puts every public field back to the value a fresh instance has. Fields holding another
        /// block reset that block instead (creating it when missing), so nested overrides run.
        /// </summary>
        public virtual void ResetToDefaults()
        {
            var fresh = Activator.CreateInstance(GetType());
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(SettingsState).IsAssignableFrom(field.FieldType))
                {
                    var block = field.GetValue(this) as SettingsState ?? (SettingsState)Activator.CreateInstance(field.FieldType);
                    block.ResetToDefaults();
                    field.SetValue(this, block);
                }
                else
                {
                    field.SetValue(this, field.GetValue(fresh));
                }
            }
        }

        /// <summary>The value of the public field named key, as T (null when missing or of another type).</summary>
        public T GetObject<T>(string key) where T : class
        {
            return GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance)?.GetValue(this) as T;
        }
    }

    /// <summary>Supplies the game's settings when no settings file exists yet (or it cannot be read).</summary>
    public abstract class SettingsStateInitializer : UnityEngine.MonoBehaviour
    {
        public abstract SettingsState CreateFreshSettingsFile();
    }

    /// <summary>How the game window is shown.</summary>
    public enum DisplayMode
    {
        FullScreenWindow,
    }
}
