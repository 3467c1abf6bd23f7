using System.Collections.Generic;
using System.Threading.Tasks;
using Galnefen.AssetManagement;
using Galnefen.SaveSystem;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// The scene-wide access point of the framework, on the boot scene's toolbox object, which it
    /// keeps across scene loads. The first toolbox to wake becomes I and sets up the input (the
    /// GalnefenInput on its object, added if missing), the save system, the error manager and the
    /// pause menu; a later one (from a reloaded scene) leaves I alone and is destroyed by the game's
    /// subclass. isReady holds from the toolbox's first Start, once the boot scene has woken.
    /// </summary>
    public class GalnefenToolbox : MonoBehaviour
    {
        public static GalnefenToolbox I { get; private set; }

        public PauseMenuController pauseMenuPrefab;

        public GalnefenInput input { get; private set; }
        public VoSaveSystem saveSystem { get; private set; }
        public ErrorManager errorManager { get; private set; }
        /// <summary>Set by the game's subclass, which knows its asset groups.</summary>
        public GroupedAssetManager assetManager { get; protected set; }
        public bool isReady { get; private set; }

        PauseMenuController pauseMenu;

        protected virtual void Awake()
        {
            if (I != null && I != this)
            {
                return;
            }
            I = this;
            DontDestroyOnLoad(gameObject);

            input = GetComponent<GalnefenInput>();
            if (input == null)
            {
                input = gameObject.AddComponent<GalnefenInput>();
            }
            saveSystem = new VoSaveSystem();
            errorManager = new ErrorManager();
            CreatePauseMenu();
        }

        void Start()
        {
            if (I == this)
            {
                isReady = true;
            }
        }

        void OnDestroy()
        {
            if (I == this)
            {
                I = null;
                errorManager.Dispose();
            }
        }

        /// <summary>The pause menu, made from pauseMenuPrefab under the toolbox (null without a prefab).</summary>
        public Task<PauseMenuController> GetPauseMenu()
        {
            CreatePauseMenu();
            return Task.FromResult(pauseMenu);
        }

        void CreatePauseMenu()
        {
            if (pauseMenu == null && pauseMenuPrefab != null)
            {
                pauseMenu = Instantiate(pauseMenuPrefab, transform);
            }
        }

        /// <summary>Leaves for the main menu; the game's subclass knows which scene that is.</summary>
        public virtual void GotoMainMenu()
        {
        }
    }

    /// <summary>
    /// Keeps named facts about the session (the run's seed ...) that are written out along with
    /// every error or exception logged.
    /// </summary>
    public class ErrorManager : System.IDisposable
    {
        readonly Dictionary<string, string> debugInfo = new Dictionary<string, string>();

        public ErrorManager()
        {
            Application.logMessageReceived += OnLogMessage;
        }

        /// <summary>Sets (or replaces) the fact under key.</summary>
        public void AddDebugInfo(string key, object value)
        {
            debugInfo[key] = value?.ToString();
        }

        /// <summary>Stops adding the facts to logged errors.</summary>
        public void Dispose()
        {
            Application.logMessageReceived -= OnLogMessage;
        }

        void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            if ((type == LogType.Error || type == LogType.Exception) && debugInfo.Count > 0)
            {
                var lines = new List<string>();
                foreach (var pair in debugInfo)
                {
                    lines.Add($"{pair.Key}: {pair.Value}");
                }
                Debug.Log("Debug info: " + string.Join(", ", lines));
            }
        }
    }
}
