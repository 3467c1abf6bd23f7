/*
 * Options for a scene load: the target scenes, an optional save, new-game and new-game-plus flags,
 * and a seed. GetRandomSeed asks VoHelp for a 10-character string.
 */
using Galnefen;
using BeastBreaker.Save;

namespace BeastBreaker.Data
{
    public class LoadOptions
    {
        public SceneID originalEditorScene = 0;
        public SceneID sceneToTransitionTo = 0;

        public BBSave saveToLoad = null;
        public bool startNewGame = false;
        public bool isNewGamePlus = false;
        public string randomSeed = "";


        public static string GetRandomSeed() => VoHelp.RandomString(10);
    }
}
