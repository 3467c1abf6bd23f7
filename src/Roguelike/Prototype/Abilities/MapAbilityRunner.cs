/*
 * Runs each MapAbilityEffect found under its object, in the order GetComponentsInChildren returned
 * them at Awake; effects added later are not included.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    [RequireComponent(typeof(Ability))]
    public class MapAbilityRunner : MonoBehaviour
    {
        public Ability ability { get; private set; }
        public MapAbilityEffect[] effects { get; private set; }
        private void Awake()
        {
            ability = GetComponent<Ability>();
            effects = GetComponentsInChildren<MapAbilityEffect>();
        }

        public void Run()
        {
            foreach (var effect in effects)
            {
                effect.Run();
            }
        }
    }
}
