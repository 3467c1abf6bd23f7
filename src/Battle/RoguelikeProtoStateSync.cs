/*
 * Keeps the avatar's in-battle health and the run state's avatar health in step for the length of
 * a fight. At fight start it copies the run state's max and current health onto the battle entity.
 * It then subscribes each health resource so that a change is pushed to the other. Both
 * subscriptions are removed at fight end.
 */
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using Newtonsoft.Json;
using UnityEngine;

namespace Battle
{
    public class RoguelikeProtoStateSync : MonoBehaviour
    {
        private RunState runState => RoguelikeToolbox.I.gameState.runState;

        private void Awake()
        {
            VoSingleton<FightManager>.I.onFightStart += OnFightStart;
            VoSingleton<FightManager>.I.onFightEnd += OnFightEnd;
        }

        private void OnDestroy()
        {
            if(VoSingleton<FightManager>.I != null)
            {
                VoSingleton<FightManager>.I.onFightStart -= OnFightStart;
                VoSingleton<FightManager>.I.onFightEnd -= OnFightEnd;

            }
        }

        private async Task OnFightStart()
        {
            // The max and amount are copied before either handler is attached, so this initial
            // copy does not echo back into the run state.
            VoSingleton<FightManager>.I.avatar.entity.health.SetMax(runState.avatar.health.max, ResourceMaxBehaviour.NoChange);
            VoSingleton<FightManager>.I.avatar.entity.health.SetAmount((int)runState.avatar.health);
            VoSingleton<FightManager>.I.avatar.entity.health.onChangeAmount += OnAvatarHealthChange;
            runState.avatar.health.onChangeAmount += OnGameStateHealthChange;
        }

        private async Task OnFightEnd(EndCondition endCondition)
        {
            VoSingleton<FightManager>.I.avatar.entity.health.onChangeAmount -= OnAvatarHealthChange;
            runState.avatar.health.onChangeAmount -= OnGameStateHealthChange;
        }

        private void OnGameStateHealthChange(ResourceChangeRecord record)
        {
            VoSingleton<FightManager>.I.avatar.entity.health.SetAmount(record.resultAmount);
        }


        /// <summary>
        /// Mirrors the battle value into the run state; OnGameStateHealthChange does the reverse.
        /// </summary>
        private async Task OnAvatarHealthChange(ResourceChangeRecord record)
        {
            runState.avatar.health.SetAmount(record.resultAmount);
        }

    }
}
