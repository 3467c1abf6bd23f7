/*
 * Prepares the defeat screen. Show activates the object, sets the result text by end condition,
 * fills the mote and companion views from BattleEndData, and builds three reveal phases: result
 * fader, collected motes, companion line. revealPhases is null until Show runs.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;
using UnityEngine;
using Galnefen.Shop;

namespace BeastBreaker.Scoring {
    public class ScoringLoseView : MonoBehaviour {
        [SerializeField, TextArea] string resultPlayerDiedString;
        [SerializeField, TextArea] string resultBeastFleeString;
        [SerializeField, Cached] TextView resultText;
        
        [SerializeField] CanvasGroupFader resultFader;

        [SerializeField] ScoringCompanionView companionView;
        
        [SerializeField] CollectedMotesView collectedMotesView;
        
        public List<List<IAnimatedView>> revealPhases { get; private set; }
        public void Show(SceneData sceneData) {
            gameObject.SetActive(true);
            var battleData = sceneData.GetData<BattleEndData>() ;
            var fightData = sceneData.GetData<FightData>();
            
            // AvatarDied uses the died string, and PlayerQuit and BeastFlee share the flee string;
            // any other condition leaves the text unchanged.
            switch (battleData.endCondition) {
                case EndCondition.AvatarDied:
                    resultText.SetString(resultPlayerDiedString);
                    break;
                case EndCondition.PlayerQuit:
                case EndCondition.BeastFlee:
                    resultText.SetString(resultBeastFleeString);
                    break;
            }
            
            var firstPhase = new List<IAnimatedView>();
            firstPhase.Add(resultFader);
            var secondPhase = new List<IAnimatedView>();
            // Mote views are spawned here, before the phase lists are handed out.
            collectedMotesView.SetData(battleData);
            secondPhase.Add(collectedMotesView);
            
            var thirdPhase = new List<IAnimatedView>();
            // Setup is async void, so the companion line and portrait may still be loading when
            // Show returns.
            companionView.Setup(battleData.endCondition);
            thirdPhase.Add(companionView);
            
            // A new list replaces the previous one on each Show.
            revealPhases = new List<List<IAnimatedView>>();
            revealPhases.Add(firstPhase);
            revealPhases.Add(secondPhase);
            revealPhases.Add(thirdPhase);
        }
    }
}
