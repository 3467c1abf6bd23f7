/*
 * Builds one named variable modifier from the configured variable name, operation and the ability
 * variable's current value, then attaches that same modifier instance to the weapon parts chosen
 * by target. The source weapon part is known only when the owning ability is a WeaponPartAbility.
 * Every modifier made here is marked for removal at the end of battle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Data;

namespace BeastBreaker.Player.Abilities.Effects {
    public class AddVariableModification : UniversalBattleAbilityEffect {
        public Target target;
        public string variableName;
        public AgnosticVariableModifier.Operation operation;
        public AbilityVariableReference value;

        protected override async Task Execute() {
            var newModifier = new NamedVariableModifier();
            newModifier.variableName = variableName;
            newModifier.operation = operation;
            // Read once when Execute runs, so the modifier keeps the value of that moment.
            newModifier.value = value.currentValue;
            newModifier.removeAtEndOfBattle = true;

            WeaponPart thisWeaponPart = null;
            if (ability is WeaponPartAbility wpAbility) {
                thisWeaponPart = wpAbility.weaponPart;
            }

            var targetParts = new List<WeaponPart>();
            switch (target) {
                case Target.ThisAbility: targetParts.Add(thisWeaponPart); break;
                case Target.AllAbilities: targetParts.AddRange(VoSingleton<FightManager>.I.avatar.weapon.weaponParts); break;
                // If thisWeaponPart is null, nothing is excluded and this behaves like
                // AllAbilities.
                case Target.AllOtherAbilities: targetParts.AddRange(VoSingleton<FightManager>.I.avatar.weapon.weaponParts.Where(wp => wp != thisWeaponPart)); break;
            }

            foreach (WeaponPart wp in targetParts) {
                // Skips the null entry that ThisAbility adds when the ability has no weapon part.
                if (wp != null) {
                    wp.AddVariableModifier(newModifier);
                }
            }
        }

        public enum Target{
            ThisAbility,
            AllAbilities,
            AllOtherAbilities
        }
    }
}
