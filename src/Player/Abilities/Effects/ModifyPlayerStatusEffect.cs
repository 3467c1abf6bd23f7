/*
 * Changes the value of a status effect on the target avatar by setting it, adding to it or
 * subtracting from it by a configured amount. The status effect is looked up by the prefab's
 * runtime type. If the avatar lacks it, the effect is either added at zero or the call returns
 * with no change. After the change, a status effect whose value reports empty is removed from the
 * avatar.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class ModifyPlayerStatusEffect : UniversalBattleAbilityEffect
    {
        public enum ModifyMode
        {
            Set,
            Add,
            Subtract
        }
    
        public StatusEffect statusEffectPrefab;

        public AbilityVariableReference modifyAmount = new AbilityVariableReference(1);
    
        public bool addStatusEffectIfMissing;
        public ModifyMode modifyMode;

        protected override async Task Execute()
        {
            // The lookup matches by the prefab component's class, so any status effect of that
            // class already on the avatar is the one modified.
            var statusEffect = targetAvatar.GetStatusEffectOfType(statusEffectPrefab.GetType());
            if (statusEffect == null)
            {
                // A new status effect starts at zero, so the chosen operation alone sets its
                // value. Example: Add 3 on a missing effect yields a new effect with a value of 3.
                if (addStatusEffectIfMissing)
                    statusEffect = targetAvatar.AddStatusEffect(statusEffectPrefab, 0);
                else
                    return;
            }
        
            switch (modifyMode) 
            {
                case ModifyMode.Add:
                    await statusEffect.value.Gain(modifyAmount.currentValue);
                    break;
                case ModifyMode.Subtract:
                    await statusEffect.value.Lose(modifyAmount.currentValue);
                    break;
                case ModifyMode.Set:
                    await statusEffect.value.SetAmount(modifyAmount.currentValue);
                    break;
            }
        
            // This check runs after every mode, so any change that leaves the value empty removes
            // the status effect instead of keeping it on the avatar.
            if (statusEffect.value.isEmpty)
            {
                targetAvatar.RemoveStatusEffect(statusEffect);
            }
        }
    }
}
