/*
 * Computes an integer from a chosen source and combines it with an incoming variable value by
 * setting, adding, multiplying or dividing. Sources include another variable, a status effect, the
 * avatar's health, block, ammo, charge or actions, the ability's inertia, weapon resources and a
 * beast stat. It exposes a serialized priority and reports itself applicable only while its runner
 * is active in battle.
 */
using System;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Shared;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.UIElements;
using XNode;
using BeastStatusEffect = BeastBreaker.Player.StatusEffects.StatusEffect;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class BattleAbilityVariableModifier : BattleAbilityNode, IAbilityVariableModifier
    {
        [SerializeField]
        private int priority;
        
        [SerializeField]
        private Operation operation;
        
        [SerializeField]
        private Modifier modifier;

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

        /// <summary>
        /// Shown in the inspector only when modifier is Variable; the other two source fields
        /// follow the same pattern for their own modes.
        /// </summary>
        [SerializeField, ShowIfEnum("modifier", "Variable")]
        private AbilityVariableReference modifierVariable;
        
        [SerializeField, ShowIfEnum("modifier", "StatusEffect")]
        private BeastStatusEffect modifierStatusEffectType;
        
        [SerializeField, ShowIfEnum("modifier", "BeastStat")]
        private BeastStat modifierBeastStat;

        public int GetPriority() => priority;

        /// <summary>
        /// False when no runner is set or the runner is not running, for example outside the battle
        /// scene.
        /// </summary>
        public bool ShouldApplyModifier() => runner?.isRunning ?? false;

        /// <summary>
        /// For value 10 and source 3, Set gives 3, Add 13, Multiply 30 and Divide 3, since integer
        /// division truncates. Under Divide the incoming value is the dividend, so a source of 0
        /// throws DivideByZeroException.
        /// </summary>
        public int ApplyModifier(int value) => operation switch
        {
            Operation.Set => GetModifierValue(),
            Operation.Add => GetModifierValue() + value,
            Operation.Multiply => GetModifierValue() * value,
            Operation.Divide => value / GetModifierValue(),
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Reads the selected source at call time, so one modifier yields different numbers as the
        /// battle state changes.
        /// </summary>
        private int GetModifierValue()
        {
            switch (modifier)
            {
                case Modifier.Variable:
                    return modifierVariable.currentValue;
                case Modifier.StatusEffect:
                    // Finds the avatar's status effect by the runtime type of the serialized
                    // effect, so that field acts as a type selector.
                    return (int)targetAvatar.GetStatusEffectOfType(modifierStatusEffectType.GetType()).value;
                case Modifier.Health:
                    return (int)targetAvatar.entity.health;
                case Modifier.Block:
                    return (int)targetAvatar.entity.block;
                case Modifier.Inertia:
                    return (int)ability.inertia;
                case Modifier.Charge:
                    return (int)targetAvatar.charge;
                case Modifier.BeastStat:
                    // Only Strength, Defense and Aggro are handled; any other BeastStat throws.
                    switch (modifierBeastStat)
                    {
                        case BeastStat.Strength:
                            return (int)VoSingleton<FightManager>.I.beast.stats.strength;
                        case BeastStat.Defense:
                            return (int)VoSingleton<FightManager>.I.beast.stats.defense;
                        case BeastStat.Aggro:
                            return (int)VoSingleton<FightManager>.I.beast.stats.aggro;
                        default:
                            throw new NotImplementedException();
                    }
                case Modifier.Ammo:
                    return (int)targetAvatar.ammo;
                case Modifier.Actions:
                    return targetAvatar.actions.amount;
                case Modifier.ActionsPlusOne:
                    // Two remaining actions yield 3.
                    return targetAvatar.actions.amount + 1;
                case Modifier.WeaponResource:
                    return ability.weaponResourceCount;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
