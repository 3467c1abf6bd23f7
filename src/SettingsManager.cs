/*
 * Lazily loads each settings asset from Resources on first access, using the path pattern filled
 * with its file name, and caches it on the singleton manager.
 */
using UnityEngine;

/// <summary>
/// essentially a class for accessing all our game settings scriptable objects through a single manager
/// </summary>
public class SettingsManager : SingletonManager<SettingsManager>
{
    /// <summary>
    /// Example: formatting with the game name gives "Settings/Game".
    /// </summary>
    public const string path = "Settings/{0}";

    private const string gamePath = "Game";
    private const string visualPath = "Visuals";
    private const string weaponSoundPath = "WeaponSounds";
    private const string toolsPath = "Tools";

    /// <summary>
    /// Builds a new array on every access, holding the game, visuals and tools names.
    /// </summary>
    public static string[] AllSettings => new string[] { gamePath, visualPath, toolsPath };

    private GameSettings _Game;
    public GameSettings Game {
        get {
            // The cache is only considered filled when non-null, so if the asset is missing,
            // Resources.Load runs again on every access.
            if (_Game == null) {
                _Game = Resources.Load<GameSettings>(string.Format(path, gamePath));
            }
            return _Game;
        }
    }

    private VisualSettings _Visuals;
    public VisualSettings Visuals {
        get {
            if (_Visuals == null) {
                _Visuals = Resources.Load<VisualSettings>(string.Format(path, visualPath));
            }
            return _Visuals;
        }
    }

    private BeastBreaker.Battle.Settings.WeaponSoundSettings _WeaponSoundSettings;
    public BeastBreaker.Battle.Settings.WeaponSoundSettings WeaponSoundSettings {
        get {
            if (_WeaponSoundSettings == null) {
                _WeaponSoundSettings = Resources.Load<BeastBreaker.Battle.Settings.WeaponSoundSettings>(string.Format(path, weaponSoundPath));
            }
            return _WeaponSoundSettings;
        }
    }
}
