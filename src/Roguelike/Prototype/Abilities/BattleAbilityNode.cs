/*
 * Base for every ability node. It finds its runner in parent objects on Awake and lets an event
 * overwrite it later, and it reads the ability and target avatar through that runner, while
 * avatarState comes from the global run state.
 */
using BeastBreaker.Abilities;
using BeastBreaker.Player;
using BeastBreaker.Roguelike.Prototype.Abilities.Conditions;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities{
    public abstract class BattleAbilityNode : MonoBehaviour{
        protected BattleAbilityRunner runner { get; private set; }
        protected Ability ability => runner.ability;
        protected BeastBreaker.Player.Avatar targetAvatar => runner.targetAvatar;
        protected AvatarState avatarState => RoguelikeToolbox.I.gameState.runState.avatar;
        protected virtual void Awake(){
            runner = GetComponentInParent<BattleAbilityRunner>();
        }
        public virtual void InitializeRunner(BattleAbilityRunner runner) {
            this.runner = runner;
        }
    }
}
