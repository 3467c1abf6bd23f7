/*
 * Loads and autosaves the game through a single persistent SaveSystem object. Load remembers the
 * save it came from, resets the game state and fills it from that save. Autosave writes the
 * current game state into a new save, names it, records the scene, persists it and then deletes
 * the save it replaces. The static currentSave links the two as the save the next autosave
 * overwrites, and LoadNewGame clears it so a starting template is not deleted. GetAddressFromAsset
 * checks an asset's address and strips a required prefix.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.SaveSystem;
using Galnefen.State;
using Galnefen.AssetManagement;
using Galnefen.Localization;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Data;

namespace BeastBreaker.Save
{
    public class LoadException : Exception
    {
        public LoadException (string message) : base(message)
        {
        }
    }

    public class SaveException : Exception
    {
        public SaveException (string message) : base(message)
        {
        }
    }

    public class SaveSystem : MonoBehaviour
    {
        static SaveSystem instance;
        /// <summary>
        /// Creates the object on first access if none exists, and keeps it across scene loads.
        /// </summary>
        public static SaveSystem I
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("Save System");
                    instance = go.AddComponent<SaveSystem>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        [SerializeField]
        bool transitionToLoadingSceneOnAwake;

        void OnDestroy()
        {
            if( instance == this )
            {
                instance = null;
            }
        }

        public void Awake ()
        {
            if( instance == null )
            {
                instance = this;
                DontDestroyOnLoad(this);
                var loadedOnScene = BBToolbox.I.sceneTransitioner.GetCurrentSceneID();
                // If the first open scene is not the loading scene and the flag is set, go to the
                // loading scene and pass along which scene was open.
                if (loadedOnScene != SceneID.Loading && transitionToLoadingSceneOnAwake)
                {
                    BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Loading, new SceneData(new LoadOptions{
                        originalEditorScene = loadedOnScene,
                    }), true);
                }
            }
            else if( instance != this )
            {
                // A second SaveSystem is removed at once, so only the first survives.
                DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// Static, so the value is shared by the class rather than held per object.
        /// </summary>
        static RoguelikePrototypeSave currentSave;

        public async Task<( SceneID scene, SceneData sceneData )> Load ( RoguelikePrototypeSave save )
        {
            currentSave = save;

            // State is initialised before LoadFrom fills it.
            RoguelikeToolbox.I.stateInitializer.Init();

            await RoguelikeToolbox.I.gameState.LoadFrom(save);

            // Only the scene comes from the save; sceneData is always null here.
            return ( save.scene, null );
        }

        public async Task<( SceneID scene, SceneData sceneData )> LoadNewGame ( RoguelikePrototypeSave baseSave )
        {
            var ( scene, sceneData ) = await Load(baseSave);
            // Cleared after loading so the next autosave has nothing to overwrite and the template
            // save is left in place.
            currentSave = null;
            return ( scene, sceneData );
        }

        public async Task<RoguelikePrototypeSave> Autosave ( bool dryRun = false )
        {
            var save = new RoguelikePrototypeSave();

            WriteGlobalGameDataToSave(save);

            await Autosave(save, dryRun);

            return save;
        }

        private async Task Autosave ( RoguelikePrototypeSave save, bool dryRun = false )
        {
            Debug.Log("Autosaving...");

            save.metadata.game = VoGame.BeastBreaker;
            save.metadata.nameLocalizationKey = GenerateSaveName(save, isAutosave: true);
            save.metadata.name = await Localizer.GetString(save.metadata.nameLocalizationKey);
            save.scene = BBToolbox.I.sceneTransitioner.GetCurrentSceneID();

            // Captured before the awaits, so the metadata update and the delete refer to the same
            // previous save.
            var saveToOverwrite = currentSave;
            BBToolbox.I.saveSystem.UpdateSaveMetadata(save, toOverwrite: saveToOverwrite);

            if( ! dryRun )
            {
                // The save is persisted first; if that throws, the old save is not deleted.
                await BBToolbox.I.saveSystem.PersistSaveLocally(save);

                if( saveToOverwrite != null )
                {
                    await BBToolbox.I.saveSystem.DeleteLocalSave(saveToOverwrite);
                }
            }

            Debug.Log($"Autosaved to \"{save.metadata.saveId}\"!");
            // Set on dry runs too, so the next autosave treats this save as the one to replace.
            currentSave = save;
        }

        string GenerateSaveName ( RoguelikePrototypeSave save, bool isAutosave )
        {
            // Delegates to the parameterless overload, so the save and flag do not change the
            // result; the returned string is then used as a localization key.
            return GenerateSaveName();
        }

        string GenerateSaveName ()
        {
            return "Back To Work";
        }

        void WriteGlobalGameDataToSave ( RoguelikePrototypeSave save )
        {
            RoguelikeToolbox.I.gameState.WriteTo(save);
        }

        string GetAddressFromAsset ( IAddressable asset, string type, string errorMessageContext, string prefix = null )
        {
            if( asset == null )
                throw new SaveException($"Cannot get address from null {type} asset {errorMessageContext}");

            // Whitespace-only addresses count as missing, and the message capitalises the type, so
            // "weapon" reads "Weapon".
            if( asset.address == null || asset.address.Trim().Length == 0 )
                throw new SaveException($"{char.ToUpper(type[0]) + type.Substring(1)} asset \"{asset}\" {errorMessageContext} does not have an address");

            if( prefix != null && ! asset.address.StartsWith(prefix) )
                throw new SaveException($"{char.ToUpper(type[0]) + type.Substring(1)} asset \"{asset}\" {errorMessageContext} with address \"{asset.address}\" does not begin with required address prefix \"{prefix}\"");

            // Example: prefix "items/" and address "items/sword" return "sword".
            if( prefix != null )
                return asset.address.Substring(prefix.Length);
            else
                return asset.address;
        }
    }
}
