/*
 * Base for one effect inside an enchantment: it stores the relic passed to SetRelic, and every
 * hook does nothing by default, so subclasses override only what they need.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class EnchantmentEffect : MonoBehaviour
    {
        public Relic relic { get; private set; }

        public void SetRelic(Relic relic)
        {
            this.relic = relic;
        }

        public virtual void Apply(){}
    
        public virtual void Unapply(){}
        public virtual Task OnStartBattle()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnEndBattle()
        {
            return Task.CompletedTask;
        }
    }
}
