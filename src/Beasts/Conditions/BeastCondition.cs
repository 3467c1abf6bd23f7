/*
 * Gives every beast condition a shared lifetime. The condition sits as a component on a beast,
 * starts with a duration of 2, and loses 1 on each tick until it removes itself. Subclasses set
 * the condition type, whether ticks come at end of turn or at the beast's condition tick, their
 * event hooks, and an instant effect.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using DG.Tweening;
using UnityEngine;
using UnityAsync;
using Promises;

namespace BeastBreaker.Beasts.Conditions
{
    public abstract class BeastCondition : MonoBehaviour
    {
        protected Beast beast;

        public abstract BeastConditionType conditionType { get; }

        public Resource duration { get; protected set; }
        public virtual bool fadesAtEndOfTurn => false;
        /// <summary>
        /// Because duration starts at 2, a condition is fading after its first tick and is removed
        /// on its second.
        /// </summary>
        public bool isFading => duration == 1;

        protected abstract void StartEvents();
        protected abstract void StopEvents();
        public abstract Task ApplyInstantEffect();

        private void Awake()
        {
            // Requires a Beast on the same object; the tick event is chosen from fadesAtEndOfTurn,
            // which a subclass may override.
            beast = GetComponent<Beast>();
            duration = new Resource(2);

            if (fadesAtEndOfTurn)
                beast.onEndTurn += TickDownDuration;
            else 
                beast.onTickDownConditions += TickDownDuration;

            StartEvents();
        }

        private void OnDestroy()
        {
            if (fadesAtEndOfTurn)
                beast.onEndTurn -= TickDownDuration;
            else 
                beast.onTickDownConditions -= TickDownDuration;

            StopEvents();
        }

        protected virtual async Task TickDownDuration()
        {
            await duration.Lose(1);

            if (duration <= 0)
                await RemoveCondition();
        }

        public async Task RemoveCondition()
        {
            // Destroying the component runs OnDestroy, which unhooks the tick event and calls
            // StopEvents.
            await beast.ResetConditionBuildup(conditionType);
            Destroy(this);
        }
    }
}
