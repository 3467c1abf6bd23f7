/*
 * Runs the activity on the avatar's current cell. It first plays the narrative set for before the
 * activity, then shows the activity's NPC portrait if the activity names one. It then hands
 * control to the state for that activity type, passing GoToNextState as the callback to run when
 * that state is finished. GoToNextState records the activity, clears it from the cell if the
 * activity asks for that, and moves on to PostActivityState.
 */
using System;
using UnityEngine;
using GridMovement2D;
using Debug = UnityEngine.Debug;
using BeastBreaker.Roguelike.Narrative;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    public class PerformActivityState : MonoBehaviourFsmState<PrototypeController>
    {
        public override async void Enter()
        {
            // A cell with no activity goes straight to the post-activity step, which then receives
            // ActivityType.None.
            if (this.context.runState.curCell.activity == null)
            {
                GoToNextState();
                return;
            }

            // Enter awaits the narrative, so no activity UI opens before it finishes; because
            // Enter is async void, whoever calls Enter does not wait for any of this.
            await RoguelikeToolbox.I.narrative.PlayActivity(this.context.runState.curCell.activity.type, TriggerMoment.Before);
            RoguelikeToolbox.I.narrative.ClearPortraits();
            
            string npcName = this.context.runState.curCell.activity.npcName;
            // A null or empty name clears the portraits instead.
            if(!string.IsNullOrEmpty(npcName)) 
            {
                RoguelikeToolbox.I.narrative.ShowNPC(npcName);
            } else 
            {
                RoguelikeToolbox.I.narrative.ClearPortraits();
            }

            Debug.Log($"performing activity: {this.context.runState.curCell.activity.type}");
            // Each handled case passes GoToNextState as the done callback, so every activity ends
            // in the same bookkeeping; an unhandled type is logged and runs that bookkeeping at
            // once.
            switch (this.context.runState.curCell.activity.type)
            {
                case ActivityType.Rest:
                    this.context.GoToState<RestState>().Init(GoToNextState);
                    break;
                case ActivityType.Shop:
                    this.context.GoToState<ShopState>().Init(npcName, GoToNextState);
                    break;
                case ActivityType.Ability:
                // FirstAbility takes the same path as Ability and offers a Common rarity weapon.
                case ActivityType.FirstAbility:
                    this.context.GoToState<NewAbilityState>().Init(BeastBreaker.Data.WeaponRarity.Common, npcName, GoToNextState);
                    break;
                case ActivityType.Enhancement:
                    this.context.GoToState<NewEnhancementState>().Init(npcName, GoToNextState);
                    break;
                case ActivityType.Battle:
                    // do nothing: post-battle logic is handled by the battle process...
                    GoToNextState();
                    break;
                case ActivityType.RareAbility:
                    this.context.GoToState<NewAbilityState>().Init(BeastBreaker.Data.WeaponRarity.Rare, npcName, GoToNextState);
                    break;
                case ActivityType.MinorRelic:
                    this.context.GoToState<NewRelicState>().Init(Data.RelicRarity.Minor, GoToNextState);
                    break;
                case ActivityType.MajorRelic:
                    this.context.GoToState<NewRelicState>().Init(Data.RelicRarity.Major, GoToNextState);
                    break;
                case ActivityType.Smith:
                    this.context.GoToState<SmithState>().Init(GoToNextState);
                    break;
                case ActivityType.Rubble:
                    this.context.GoToState<RubbleState>().Init(GoToNextState);
                    break;
                default:
                    Debug.LogWarning($"Unhandled {this.context.runState.curCell.activity.type} activity, skipping");
                    GoToNextState();
                    break;
            }
        }

        private async void GoToNextState()
        {
            // The cell's activity is read again here, so if a child state removed it, None is
            // reported and nothing is recorded.
            ActivityType activityType = ActivityType.None;
            if (this.context.runState.curCell.activity != null)
            {
                activityType = this.context.runState.curCell.activity.type;
                this.context.runState.activitiesPerformed.Add(activityType);
                // The type is recorded before clearing, so activitiesPerformed keeps one-off
                // activities too.
                if (this.context.runState.curCell.activity.clearOnComplete)
                {
                    this.context.runState.curCell.ClearActivity();
                }
            }

            this.context.GoToState<PostActivityState>().Init(activityType);
        }
    }
}
