/*
 * Base for one relic passive effect. Its hooks do nothing by default, and the battle hooks return
 * completed tasks, so subclasses override only the hooks they need.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class PassiveEffect : MonoBehaviour
    {
        public Relic relic { get; private set; }
        
        public void SetRelic(Relic relic)
        {
            this.relic = relic;
        }

        public virtual void Apply()
        {
            
        }

        public virtual void Unapply()
        {
            
        }

        /// <summary>
        /// Returning Task.CompletedTask lets Passive await every effect the same way without
        /// allocating.
        /// </summary>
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
