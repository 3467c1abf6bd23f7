/*
 * Changes an integer ability value by reading a number from a chosen source and combining it with
 * the value by set, add, multiply or divide. GetModifierValue picks the source from the modifier
 * enum: another ability variable, a status effect's value, the target avatar's health, block,
 * charge, ammo or actions, the hammer's combo, a stat of the current beast, or the ability's
 * weapon resource count. The owning ability is read from the same GameObject in Awake, so
 * ApplyModifier must not run before Awake. Callers can sort several modifiers by sortOrder so that
 * they apply in ascending order, which matters because set and multiply give different results
 * depending on what ran before them.
 */
using UnityEngine;
using Galnefen.Attributes;

using BeastBreaker.Beasts;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Shared;

namespace BeastBreaker.Player.Abilities
{
    public partial class LegacyAbilityVariableModifier : MonoBehaviour
    {
        public enum Modifier
        {
            Variable,
            StatusEffect,
            
            Health,
            Block,
            Inertia,
            BeastStat,
            
            Ammo,
            Charge,
            Actions,
            ActionsPlusOne,
            
            WeaponResource,
        }
        
        public enum Operation
        {
            Set,
            Add,
            Multiply,
            Divide,
        }

        [SerializeField, Tooltip("Determines when this modifier is applied relative to other modifiers. Lower numbers go first.")]
        private int order;
        
        /// <summary>
        /// Read-only view of the serialized order; for example, a Set at 0 and an Add at 1 give the
        /// set value plus the addition.
        /// </summary>
        public int sortOrder => order;

        [SerializeField] private AbilityVariableReference variable;
        [SerializeField] private Operation operation;
        
        [SerializeField] private Modifier modifier;
        
        [SerializeField, ShowIfEnum("modifier", "Variable")]
        private AbilityVariableReference modifierVariable;
        
        [SerializeField, ShowIfEnum("modifier", "StatusEffect")]
        private StatusEffect modifierStatusEffectType;
        
        [SerializeField, ShowIfEnum("modifier", "BeastStat")]
        private BeastStat modifierBeastStat;
        
        private LegacyPlayerAbility ability;

        private void Awake()
        {
            ability = GetComponent<LegacyPlayerAbility>();
        }
        
        /// <summary>
        /// All operations are integer ones, so Divide truncates toward zero: 7 divided by 2 gives
        /// 3. Example: value 4, Multiply with ActionsPlusOne while the avatar has 2 actions gives 4
        /// * 3 = 12.
        /// </summary>
        public void ApplyModifier(string id, ref int modifiedValue)
        {
            switch (operation)
            {
                case Operation.Set:
                    modifiedValue = GetModifierValue();
                    break;
                
                case Operation.Add:
                    modifiedValue += GetModifierValue();
                    break;
                
                case Operation.Multiply:
                    modifiedValue *= GetModifierValue();
                    break;
                
                case Operation.Divide:
                    modifiedValue /= GetModifierValue();
                    break;
            }
        }

        private int GetModifierValue()
        {
            // Read from the ability on every call, so the value reflects the current target avatar
            // rather than one fixed at Awake.
            Avatar targetAvatar = ability.targetAvatar;
            switch (modifier)
            {
                case Modifier.Variable:
                    return modifierVariable.currentValue;
                case Modifier.StatusEffect:
                    // Looks up the avatar's status effect by the runtime type of the serialized
                    // effect and converts its value to int.
                    return (int)targetAvatar.GetStatusEffectOfType(modifierStatusEffectType.GetType()).value;
                case Modifier.Health:
                    return (int)targetAvatar.entity.health;
                case Modifier.Block:
                    return (int)targetAvatar.entity.block;
                case Modifier.Inertia:
                    // Inertia is the hammer's combo; other legacy abilities have none.
                    return ability is LegacyHammerAbility hammer ? (int)hammer.combo : 0;
                case Modifier.Charge:
                    return (int)targetAvatar.charge;
                case Modifier.BeastStat:
                    // Beast stats come from the current fight's beast, not from the target avatar.
                    switch (modifierBeastStat)
                    {
                        case BeastStat.Strength:
                            return (int)VoSingleton<FightManager>.I.beast.stats.strength;
                        case BeastStat.Defense:
                            return (int)VoSingleton<FightManager>.I.beast.stats.defense;
                        case BeastStat.Aggro:
                            return (int)VoSingleton<FightManager>.I.beast.stats.aggro;
                        default:
                            // A beast stat other than the three listed throws.
                            throw new System.NotImplementedException();
                    }
                case Modifier.Ammo:
                    return (int)targetAvatar.ammo;
                case Modifier.Actions:
                    return targetAvatar.actions.amount;
                case Modifier.ActionsPlusOne:
                    // Same as Actions but one higher, for example 2 actions give 3.
                    return targetAvatar.actions.amount + 1;
                case Modifier.WeaponResource:
                    return ability.GetWeaponResourceCount();
                default:
                    // Any modifier value without a case here throws.
                    throw new System.NotImplementedException();
            }
        }
    }
}
