/*
 * Puts a tile modifier on a random fraction of the beast's living scales after a cast effect, a
 * sound and a camera shake. Execute runs the effect, the sound and the shake, then chooses and
 * modifies the scales one after another.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.Cards;
using BeastBreaker.Battle.TileModifiers;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.FX;

namespace BeastBreaker.Battle.Companions {
    public class UmbraBattleCompanion : BattleCompanion {
        [SerializeField]
        [EventRef]
        private string castSound;
        [SerializeField]
        [Range(0f, 1f)]
        private float percentCoverage = 1f / 3f;
        [SerializeField]
        private float preDelay = 0.2f;
        [SerializeField]
        private float castDelay = 3.0f;
        [SerializeField]
        private float addModifierTime = 3.0f;
        [SerializeField]
        private TileModifier tileModifierPrefab;

        [SerializeField]
        private GameObject castEffectPrefab;
        [SerializeField]
        private Galnefen.FX.ShakeDefinition castShake;

        
        public override async Task Execute() {
            this.isUsed = true;

            await Await.Seconds(this.preDelay);
            
            Instantiate(this.castEffectPrefab).transform.position = Vector3.zero;
            SoundController.I.PlayOneShot(this.castSound);
            VoSingleton<WorldCamera>.I.shaker.Shake(this.castShake);
            await Await.Seconds(this.castDelay);
            
            var scales = VoSingleton<FightManager>.I.beast.allScales.Where(s => s.entity.isAlive).ToList();

            scales.Shuffle();
            // This keeps floor(count × percentCoverage) scales. With 10 living scales and 1/3
            // coverage it keeps 3 and removes the first 7 of the shuffled list.
            scales.RemoveRange(0, scales.Count - (int)Mathf.Floor(scales.Count * this.percentCoverage));
            
            // The modifiers are spread evenly over addModifierTime. With 3 kept scales and 3
            // seconds, each waits 1 second; with no kept scales the loop below does nothing.
            var modifierTime = this.addModifierTime / scales.Count;

            foreach (var scale in scales) {
                scale.AddTileModifier(this.tileModifierPrefab);
                await Await.Seconds(modifierTime);
            }

            await Await.Seconds(this.postDelay);
        }

        [SerializeField]
        private float postDelay = 2.0f;
    }
}
