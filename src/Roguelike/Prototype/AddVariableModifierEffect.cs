/*
 * Enhancement that adds one variable modifier to a weapon part when applied and removes it when
 * unapplied.
 */
using BeastBreaker.Data;

namespace BeastBreaker.Roguelike.Prototype
{
    public class AddVariableModifierEffect : EnhancementEffect
    {
        public NamedVariableModifier modifier;

        /// <summary>
        /// Unity calls Reset in the editor, giving a fresh modifier that is not removed at the end
        /// of battle.
        /// </summary>
        private void Reset()
        {
            modifier = new NamedVariableModifier();
            modifier.removeAtEndOfBattle = false;
        }

        public override void Apply(WeaponPart weaponPart)
        {
            weaponPart.AddVariableModifier(modifier);
            UnityEngine.Debug.Log($"Adding modifier to {weaponPart.definition}"); 
        }

        public override void Unapply(WeaponPart weaponPart)
        {
            // Removes the same modifier instance that Apply added.
            weaponPart.RemoveVariableModifier(modifier);
        }
    }
}
