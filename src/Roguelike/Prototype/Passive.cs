/*
 * Prefab component through which a relic's passive effects are reached. Awake collects every
 * PassiveEffect on this object and its children. Relic's calls are then forwarded to each effect.
 * The two battle hooks await each effect in turn, so the effects run one after another in
 * hierarchy order rather than all at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype
{
    public class Passive : MonoBehaviour
    {
        public Relic relic { get; private set; }
        
        /// <summary>
        /// Filled in Awake. Unity runs Awake during Instantiate of an active prefab, so it is set
        /// before Relic calls SetRelic.
        /// </summary>
        private IEnumerable<PassiveEffect> effects;
        
        private void Awake()
        {
            effects = GetComponentsInChildren<PassiveEffect>();
        }

        public void SetRelic(Relic relic)
        {
            this.relic = relic;

            foreach (var effect in effects)
            {
                effect.SetRelic(relic);
            }
        }

        public void Apply()
        {
            foreach (var effect in effects)
            {
                effect.Apply();
            }
        }
        
        public void Unapply()
        {
            foreach (var effect in effects)
            {
                effect.Unapply();
            }
        }

        /// <summary>
        /// Each effect's task is awaited before the next starts. An exception in one effect stops
        /// the remaining effects.
        /// </summary>
        public async Task OnStartBattle()
        {
            foreach (var effect in effects)
            {
                await effect.OnStartBattle();
            }
        }

        public async Task OnEndBattle()
        {
            foreach (var effect in effects)
            {
                await effect.OnEndBattle();
            }
        }
    }
}
