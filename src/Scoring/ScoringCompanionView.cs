/*
 * Shows a companion portrait with one end-of-battle line. Without a quest, Setup picks a random
 * companion from the avatar (or skipFallback when there is none) and random win and lose lines.
 * With a quest, it uses the quest's lines and finds the companion later from the line's actor. It
 * then loads the dialogue, shows its first line and builds the portrait. Show and Skip only drive
 * the fader.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Characters;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Shared;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;
using Object = UnityEngine.Object;

namespace BeastBreaker.Scoring {
    public class ScoringCompanionView : MonoBehaviour, IAnimatedView {
        [SerializeField] RectTransform portraitParent;
        [SerializeField] TextView textView;
        [SerializeField] CompanionData skipFallback;
        [SerializeField] CanvasGroupFader fader;
        
        [SerializeField] bool hideIfNoLineFound;

        CharacterSpriteCollection characterSprites;
        
        /// <summary>
        /// async void, so loading can still be in progress when the caller goes on to Show.
        /// </summary>
        public async void Setup(EndCondition endCondition) {
            CompanionData companion = null;
            AssetReferenceDialogueData winLineData = null;
            AssetReferenceDialogueData loseLineData = null;
            
            var questData = GlobalGameData.I.selectedExpedition.quest;
            
            // Fallback to a random companion if there is no quest data.
            if (questData == null) {
                // With zero companions the serialized skipFallback is used instead of PickRandom.
                companion = FightManager.I.avatar.companions.Count == 0
                	? skipFallback
                	: FightManager.I.avatar.companions.PickRandom().companionData;
                winLineData = companion.battleWinLines.PickRandom();
                loseLineData = companion.battleLoseLines.PickRandom();
            } else {
                // Enforce 0 or 1 lines in a given quest.
                if (questData.battleWinLine.RuntimeKeyIsValid()) {
                     winLineData = questData.battleWinLine;
                }
                if (questData.battleLoseLine.RuntimeKeyIsValid()) {
                    loseLineData = questData.battleLoseLine;
                }
            }
            
            // Any condition other than BeastDefeated uses the lose line.
            var validLine = endCondition == EndCondition.BeastDefeated ? winLineData : loseLineData;
            // Null is checked first because the quest path can leave either line null.
            if (validLine == null || !validLine.RuntimeKeyIsValid()) {
                if (hideIfNoLineFound) {
                    gameObject.SetActive(false);
                } else {
                    // The error text is shown only when hideIfNoLineFound is false; otherwise the
                    // whole object is deactivated.
                    textView.SetString("ERROR: End of battle dialogue is missing");
                }
                return;
            }
            
            var data = await BBAssetManager.I.Load<DialogueDataObj>(validLine, BBAssetGroup.Battle, "end of combat dialogue data");
            // Only the first dialogue line is used; its actor and expression also choose the
            // portrait.
            var line = data.data.lines[0];
            
            textView.SetString(line.text);
            
            // Fallback to the actor from the dialogue data lines -- should only occur for side stories.
            if (companion == null) {
                // Reached only on the quest path; the companion is loaded by the address
                // "Companions/" plus the actor name.
                companion = await BBAssetManager.I.Load<CompanionData>($"Companions/{line.actor}", BBAssetGroup.Battle, $"{line.actor} companion data during end of combat");
            }
            
            var prefab = await BBAssetManager.I.Load<GameObject>(companion.spritesPrefab, BBAssetGroup.Battle, $"sprite prefab for companion \"{companion.name}\" during end of combat");
            
            // Each Setup instantiates a new portrait under portraitParent; a repeated call adds
            // another one.
            var companionObject = Object.Instantiate(prefab, portraitParent);
            characterSprites = companionObject.GetComponent<CharacterSpriteCollection>();
            // Set before SetExpression so that call works with the Battle asset group.
            characterSprites.assetGroup = BBAssetGroup.Battle;
            characterSprites.SetExpression(line.expression, false, true);
        }

        public async Task Show(CancellationToken cancellationToken) {
            await fader.Show(cancellationToken);
        }

        public void Skip() {
            fader.Skip();
        }
    }
}
