using System;
using System.Linq;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Save;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.AssetManagement;
using Galnefen.SaveSystem;

/// <summary>
/// Test screen that round-trips a save. It builds one, serializes, deserializes, loads it into a
/// game state and writes it back, showing each step in its own column.
/// </summary>
[Serializable]
public class BBRoguelikeGameStateTest : MonoBehaviour
{
    [SerializeField] private CompanionData favoriteCompanion;
    [SerializeField] private System.Collections.Generic.List<CompanionData> unlockedCompanions;

    [SerializeField] private BeastIdentity rivalBeast;
    [SerializeField] private System.Collections.Generic.List<BeastIdentity> unlockedBeasts;
    
    [SerializeField] private Text column1;
    [SerializeField] private Text column2;
    [SerializeField] private Text column3;
    [SerializeField] private Text column4;
    [SerializeField] private Text bottomRow;

    private void OnEnable() {
        // Copies every log message into the bottom row so load errors show on screen. It is
        // unhooked in OnDisable.
        Application.logMessageReceived += Log;
    }
    
    private void OnDisable() {
        Application.logMessageReceived -= Log;
    }

    /// <summary>
    /// Nothing awaits this method, so an error after the await shows up only as a log message,
    /// which the bottom row then displays.
    /// </summary>
    private async void Start() {
        //JSON serializing the values should create a save we can see
        string inputJson = VoSaveSystem.SerializeSave(new BBRoguelikeSave
        {
            //BBRoguelikeSave has a few vital pieces of data already put in it:
            scene = SceneID.Battle,
            //Serialization needs to know what types to deal with, so lets make one
            sceneState = new BattleSaveData
            {
                numVictories = 10,
                rivalBeast = rivalBeast.address, //IDs are self obvious
                
                //we cannot directly put assets into json data, as json can't deal with assets.
                //We'll need to store their asset indexes so we can reconnect the asset later be re-calling the resource manager
                unlockedBeasts = unlockedBeasts.Select(x => x.address).ToList(),
                
                //we can still store non-asset data itself though without other interruptions
                rivalVegetable = new VegetableData {
                    commonName = "Celery",
                    tastiness = -2
                }
            },
            //these are just the rest of the example values
            numSnails = 5,
            favoriteCompanion = favoriteCompanion.address,
            unlockedCompanions = unlockedCompanions.Select(x => x.address).ToList(),
            favoriteVegetable = new VegetableData {
                commonName = "Carrot",
                tastiness = 9
            }
        });
        column1.text = "Input JSON: " + inputJson;
        
        
        //we can then deserialize that back to a save
        var save = VoSaveSystem.DeserializeSave<BBRoguelikeSave>(inputJson);
        // Serializing the deserialized save again shows whether anything was lost. It should match
        // column 1.
        column2.text = "Input save: " + VoSaveSystem.SerializeSave(save);
        
        //we can use an example portion of would be an actual game state to load the save
        var gameState = new ExampleGameState();
        // Awaited because loading turns the stored addresses back into assets through the asset
        // manager.
        await gameState.LoadFrom(save, new GroupedAssetManager<BBAssetGroup>());
        // The scene state is cast so its own fields are printed as well as the base game state.
        column3.text = "Game state: " + JsonUtility.ToJson(gameState, true) + "\n\nBattle game state: " +
                             JsonUtility.ToJson(gameState.sceneState as BattleGameState, true);

        //and we can write that back to a save to export
        var writeSave = new BBRoguelikeSave();
        gameState.WriteTo(writeSave);
        
        //this should be very close to our original json output, and roughly equivalent given a few save-only things
        string rewriteJson = VoSaveSystem.SerializeSave(writeSave);
        column4.text = "Output JSON: " + rewriteJson;
    }

    private void Log(string logString, string stackTrace, LogType type) {
        // Grows without limit while the screen is enabled.
        bottomRow.text += logString + "\n";
    }
}
