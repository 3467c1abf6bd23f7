using System.Collections.Generic;
using Galnefen.Roguelike;
using Galnefen.State;
using System;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Data
{
    /// <summary>
    /// Serialized form of a modifier's value, operation and priority.
    /// </summary>
    [Serializable]
    public class AgnosticVariableModifierSave
    {
        public float value;
        public AgnosticVariableModifier.Operation operation;
        public int priority;
    }
    /// <summary>
    /// A single modifier; its value is a float, and each result is rounded back to an int.
    /// </summary>
    [Serializable]
    public class AgnosticVariableModifier : GameStateData<AgnosticVariableModifierSave>, IAbilityVariableModifier
    {
        public float value;
        public Operation operation;
        public int priority;

        public int GetPriority() => priority;
        public enum Operation { Set, Add, Multiply, Divide }
        /// <summary>
        /// <br/>Determines if this modifier should be used at this moment.</br>
        /// <br/>
        /// Override with conditions
        /// that should affect whether this modifier gets included
        /// in the list of active modifiers.
        /// </br>
        /// </summary>
        public bool ShouldApplyModifier()
        {
            return true;
        }

        /// <summary>
        /// Modifies the given base value, ignoring
        /// the current conditions that might cause the modifier to
        /// run (like whether the modifier should currently apply based on circumstance)
        /// </summary>
        public int ApplyModifier(int unmodifiedValue)
        {
            // Rounding happens per modifier, so chained modifiers can drift; for example 5 times
            // 1.5 gives 7.5, which rounds to 8, and 8 plus 0.4 stays 8.
            switch (operation)
            {
                case Operation.Set:
                    // Set discards the incoming value, so any modifiers applied earlier at lower
                    // priority are lost.
                    return Mathf.RoundToInt(value);
                case Operation.Add:
                    return Mathf.RoundToInt(unmodifiedValue + value);
                case Operation.Multiply:
                    return Mathf.RoundToInt(unmodifiedValue * value);
                case Operation.Divide:
                    // A value of 0 makes float division give infinity or NaN before rounding.
                    return Mathf.RoundToInt(unmodifiedValue / value);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The int amount is stored as a float value.
        /// </summary>
        public static AgnosticVariableModifier Add(int amount, int priority = 0)
        {
            return new AgnosticVariableModifier()
            {
                operation = Operation.Add,
                value = amount,
                priority = priority,
            };
        }

        public static AgnosticVariableModifier Multiply(float amount, int priority = 0)
        {
            return new AgnosticVariableModifier()
            {
                operation = Operation.Multiply,
                value = amount,
                priority = priority,
            };
        }

        public static AgnosticVariableModifier Set(float amount, int priority = 0)
        {
            return new AgnosticVariableModifier()
            {
                operation = Operation.Set,
                value = amount,
                priority = priority
            };
        }
    }
    /// <summary>
    /// A modifier tied to a variable name; it is marked for removal at battle end by default.
    /// </summary>
    [Serializable]
    public class NamedVariableModifier : AgnosticVariableModifier
    {
        public string variableName;

        public bool removeAtEndOfBattle = true;

        public static NamedVariableModifier Add(string variableName, int amount, int priority = 0)
        {
            return new NamedVariableModifier
            {
                variableName = variableName,
                operation = Operation.Add,
                value = amount,
                priority = priority,
            };
        }

        public static NamedVariableModifier Multiply(string variableName, float amount, int priority = 0)
        {
            return new NamedVariableModifier
            {
                variableName = variableName,
                operation = Operation.Multiply,
                value = amount,
                priority = priority,
            };
        }

        public static NamedVariableModifier Set(string variableName, float amount, int priority = 0)
        {
            return new NamedVariableModifier
            {
                variableName = variableName,
                operation = Operation.Set,
                value = amount,
                priority = priority
            };
        }
    }
    /// <summary>
    /// Serialized list of modifiers for a group.
    /// </summary>
    [Serializable]
    public class VariableModifierGroupSave
    {
        public List<AgnosticVariableModifierSave> modifiers;
    }
    /// <summary>
    /// <br/>A class that allows store and manipulate a list of VariableModifiers.
    /// Use Add() and Remove() to add and remove modifiers from the list.</br>
    /// 
    /// <br/>Calculate() is the base method for calculating modified values
    /// using the modifiers in your group.
    /// 
    /// To get more sophisticated and customize how the values calculate, for example,
    /// by applying a standard group default or applying conditions for a damage over time variable,
    /// you can make subclasses of this group that implement some or all of those.
    /// </br>
    /// </summary>
    [Serializable]
    public class VariableModifierGroup : GameStateData<VariableModifierGroupSave>
    {
        /// <summary>
        /// Modifiers are kept in insertion order; sorting happens only in Calculate.
        /// </summary>
        public List<AgnosticVariableModifier> modifiers = new List<AgnosticVariableModifier>();

        /// <summary>
        /// Gets the subset of all modifiers that can currently apply. By default,
        /// this just returns all modifiers, since by default all modifiers can apply.
        /// </summary>
        public List<AgnosticVariableModifier> GetActiveModifiers()
        {
            // Returns a new list, so sorting it does not reorder the stored modifiers.
            return modifiers.Where(m => m.ShouldApplyModifier()).ToList();
        }

        public event Action onChange;

        /// <summary>
        /// Duplicates are allowed, and the same instance added twice applies twice.
        /// </summary>
        public void Add(AgnosticVariableModifier modifier)
        {
            modifiers.Add(modifier);
            onChange?.Invoke();
        }

        public void Remove(AgnosticVariableModifier modifier)
        {
            // Removes the first matching instance and fires onChange even when nothing was
            // removed.
            modifiers.Remove(modifier);
            onChange?.Invoke();
        }

        public bool Has(AgnosticVariableModifier modifier)
        {
            return modifiers.Contains(modifier);
        }

        /// <summary>
        /// Lets callers notify listeners when modifier conditions change without editing the list.
        /// </summary>
        public void TriggerUpdate()
        {
            onChange?.Invoke();
        }

        /// <summary>
        /// Gets a modified value from the given base value,
        /// given all active modifiers in the group.
        /// </summary>
        public int Calculate(int value)
        {
            List<AgnosticVariableModifier> activeModifiers = GetActiveModifiers();
            // Lower priority applies first, so a higher-priority Set wins. List.Sort is unstable,
            // so equal priorities may apply in any order.
            activeModifiers.Sort((a, b) => a.GetPriority().CompareTo(b.GetPriority()));

            // With no active modifiers, the input is returned unchanged.
            int modifiedValue = value;

            foreach(AgnosticVariableModifier variableModifier in activeModifiers)
            {
                modifiedValue = variableModifier.ApplyModifier(modifiedValue);
            }
            return modifiedValue;
        }
    }
}
