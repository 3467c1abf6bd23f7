/*
 * Groups every EnchantmentEffect on this object and its children, and forwards each call to all of
 * them. Awake fills the effect list, so it must run before any other method is called. The battle
 * hooks await the effects one at a time, so each effect's start or end work finishes before the
 * next one begins.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class Enchantment : MonoBehaviour
    {
        private IEnumerable<EnchantmentEffect> effects;
        public Relic relic { get; private set; }

        private void Awake()
        {
            // Includes effects on this GameObject itself, not only on its children.
            effects = GetComponentsInChildren<EnchantmentEffect>();
        }

        public void SetRelic(Relic relic)
        {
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
