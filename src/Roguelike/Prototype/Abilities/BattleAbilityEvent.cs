/*
 * Events drive ability effects. The generic form fixes the effect interface T, gathers the
 * components implementing T in its hierarchy on Awake, hands the runner to descendant nodes, and
 * forwards Cleanup to its effects.
 */
using System;
using BeastBreaker.Records;
using UnityEngine;
namespace BeastBreaker.Roguelike.Prototype.Abilities{
    public abstract class BattleAbilityEvent : BattleAbilityNode {
        public abstract Type eventInterfaceType { get; }
        public virtual void Cleanup() { }
        public virtual void StartListeners() { }
        public virtual void StopListeners() { }
        public virtual void OnProjectileAdded(Projectile projectile) { }
        public virtual void OnProjectileRemoved(Projectile projectile) { }
    }
    public abstract class BattleAbilityEvent<T> : BattleAbilityEvent {
        protected T[] effects;
        public override Type eventInterfaceType => typeof(T);

        protected override void Awake(){
			base.Awake();
            // GetComponentsInChildren also searches this GameObject itself and skips inactive
            // children by default.
            effects = base.GetComponentsInChildren<T>();
        }
        public override void InitializeRunner(BattleAbilityRunner runner) {
            base.InitializeRunner(runner);
            foreach(BattleAbilityNode node in GetComponentsInChildren<BattleAbilityNode>()) {
                // Skipped because base.InitializeRunner has already set this node's runner.
                if (node == this) continue;
                node.InitializeRunner(runner);
            }
        }
        public override void Cleanup() {
            foreach (T effect in effects) {
                // Effects that are not a BattleAbilityEffect are left alone.
                if (effect is BattleAbilityEffect node) {
                    node.Cleanup();
                }
            }
        }
    }
}
