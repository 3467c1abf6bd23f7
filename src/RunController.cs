/*
 * Ties a run's UI to scene transitions. On wake it initializes the UI, registers itself on
 * RoguelikeToolbox and subscribes to the scene transitioner, undoing both on destroy. Before a
 * transition it tells the UI it is leaving battle or map; after one it records the new scene and
 * tells the UI which one it entered. A debug OnGUI panel takes a seed and starts the run through
 * OnReceivedData, which loads the map scene additively.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using UnityEngine;
using UnityEngine.SceneManagement;
using Galnefen;

namespace BeastBreaker
{
    public class RunController : MonoBehaviour, ISceneDataReceiver
    {
        public RunUIController ui;
        public new Camera camera;

        [RuntimeInitializeOnLoadMethod]
        private static void OnEditorInit()
        {
        }

        private void Awake()
        {
            // ui must be assigned in the inspector, since it is used here with no null check.
            ui.OnInit();
            RoguelikeToolbox.I.run = this;

            RoguelikeToolbox.I.sceneTransitioner.onPreTransitionToScene += OnPreTransitionToScene;
            RoguelikeToolbox.I.sceneTransitioner.onPostTransitionToScene += OnPostTransitionToScene;
        }

        private void OnDestroy()
        {
            // Clearing the reference and unsubscribing mirror Awake, so the transitioner stops
            // calling handlers on a destroyed controller.
            RoguelikeToolbox.I.run = null;
            
            RoguelikeToolbox.I.sceneTransitioner.onPreTransitionToScene -= OnPreTransitionToScene;
            RoguelikeToolbox.I.sceneTransitioner.onPostTransitionToScene -= OnPostTransitionToScene;
        }


        #region Debug Button
        private bool showStartButton = true;
        private string debugSeed = null;

        private void OnGUI()
        {
            if (!showStartButton) return;
            
            GUI.SetNextControlName("SeedInput");
            // Widgets are 600 wide and centred, so x is width/2 - 300; on a 1920x1080 screen the
            // field sits at x 660, y 730.
            debugSeed = GUI.TextField(new Rect(Screen.width / 2 - 300, Screen.height - 350, 600, 50),debugSeed);
            
            // Focus is forced on every OnGUI call so typing always lands in the seed field.
            GUI.FocusControl("SeedInput");

            if (GUI.Button(new Rect(Screen.width / 2 - 300, Screen.height - 200, 600, 150), "Start"))
            {
                var loadOptions = new LoadOptions();
                loadOptions.randomSeed = debugSeed;
                OnReceivedData(new SceneData(loadOptions));
            }
        }
        #endregion

        #region Scene Transitions
        private SceneID curScene;

        private void OnPreTransitionToScene(SceneID sceneID)
        {
            // Only the scene being left is checked, and only when the target differs; moving
            // Battle to Battle calls nothing.
            if (curScene == SceneID.Battle && sceneID != SceneID.Battle)
            {
                ui.OnExitBattle();
            }
            else if (curScene == SceneID.Map && sceneID != SceneID.Map)
            {
                ui.OnExitMap();
            }
        }

        private void OnPostTransitionToScene(SceneID sceneID)
        { 
            // Recording the scene here lets the next pre-transition compare against the scene just
            // entered.
            curScene = sceneID;
            switch (sceneID)
            {
                case SceneID.Battle:
                    ui.OnEnterBattle();
                    break;
                case SceneID.Map:
                    ui.OnEnterMap();
                    break;
            }
        }
        #endregion

        public void OnReceivedData(SceneData data)
        {
            // Once false, OnGUI returns early, so the panel disappears and cannot start a second
            // transition.
            showStartButton = false;
            RoguelikeToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Map, data, false, LoadSceneMode.Additive);
        }
    }
}
