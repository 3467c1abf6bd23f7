/*
 * Extends the shared toolbox with game-specific managers. The first instance to wake becomes the
 * static instance, spawns the scene transitioner, cursor and stamp manager from their prefabs, and
 * builds a grouped asset manager that it also stores in the base property. Any later copy destroys
 * its own object.
 */
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
    public class BBToolbox : GalnefenToolbox
    {
#pragma warning disable 0109
        public static new BBToolbox I;
#pragma warning restore 0109

        [Header("BB Managers")]
        public SceneTransitioner sceneTransitionerPrefab;

        public SceneTransitioner sceneTransitioner { get; private set; } = null;

        public CursorController cursorControllerPrefab;

        public CursorController cursor { get; private set; } = null;
        public VoStampManager stampManagerPrefab;

        public VoStampManager stamps { get; private set; } = null;

        public GameSettings gameSettings;
        public VisualSettings visualSettings;

        /// <summary>
        /// Hides the base asset manager with the grouped version; Awake writes the same object to
        /// both.
        /// </summary>
        public new Galnefen.AssetManagement.GroupedAssetManager<AssetManagement.BBAssetGroup> assetManager { get; protected set; }

        protected override void Awake()
        {
            // The base Awake runs first, even on a duplicate that is about to be destroyed.
            base.Awake();

            // A second toolbox removes its own object before spawning anything, so only the first
            // one keeps managers.
            if (I != null && I != this)
            {
                Destroy(gameObject);
                return;
            }
            I = this;

            sceneTransitioner = Instantiate(sceneTransitionerPrefab);
            sceneTransitioner.name = "SceneTransitioner";


            cursor = Object.Instantiate(cursorControllerPrefab);
            cursor.name = "CursorController";

            stamps = Object.Instantiate(stampManagerPrefab);
            stamps.name = "StampManager";

            assetManager = new Galnefen.AssetManagement.GroupedAssetManager<AssetManagement.BBAssetGroup>();
            // Also assigned to the base property so code that uses GalnefenToolbox sees the same
            // manager.
            base.assetManager = assetManager;
        }

        /// <summary>
        /// Uses the transitioner created in Awake, so it relies on Awake having already run on this
        /// instance.
        /// </summary>
        public override void GotoMainMenu()
        {
            sceneTransitioner.TransitionToScene(SceneID.MainMenu);
        }
    }
}
