/*
 * Plays the narrative set for after the given activity type, clears portraits, then spreads sand
 * with the controller's OnNextTurn as the callback, which autosaves and returns to location
 * choice; Init must set the type before Enter.
 */
using System;
using UnityEngine;
using GridMovement2D;
using Debug = UnityEngine.Debug;
using BeastBreaker.Roguelike.Narrative;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    public class PostActivityState : MonoBehaviourFsmState<PrototypeController>
    {
        private ActivityType activity;

        public void Init(ActivityType activity)
        {
            this.activity = activity;
        }

        public override async void Enter()
        {
            await RoguelikeToolbox.I.narrative.PlayActivity(this.activity, TriggerMoment.After);
            RoguelikeToolbox.I.narrative.ClearPortraits();

            this.context.GoToState<SpreadSandState>().Init(context.OnNextTurn);
        }
    }
}
