/*
 * Base for effects run by a MapAbilityRunner, which Awake finds among the parents; subclasses
 * overriding Awake must call base so that runner is set.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public abstract class MapAbilityEffect : MonoBehaviour
    {
        protected MapAbilityRunner runner { get; private set; }
        protected Ability ability => runner.ability;
        protected virtual void Awake()
        {
            runner = GetComponentInParent<MapAbilityRunner>();
        }
        public abstract void Run();
    }
}
