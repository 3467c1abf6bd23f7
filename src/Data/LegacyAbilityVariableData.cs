/*
 * Base asset holding an ability's named variables and counters, looked up by id. CalculateVariable
 * lets subscribers to onCalculateVariable supply a variable's value, and otherwise falls back to
 * its base or upgraded base. Freeze and variable references both obtain values through it.
 */
using System;
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    public class LegacyAbilityVariableData : AddressableScriptableObject
    {
        [Header("Variables")]
        public LegacyAbilityVariable[] variables = new LegacyAbilityVariable[0];
        public LegacyAbilityCounter[] counters = new LegacyAbilityCounter[0];

        /// <summary>
        /// Allows other gameplay code to modify the value of a variable.
        /// Most useful before freezing a variable, so values can be modified before freezing.
        /// </summary>
        public event VariableCalculationCallback onCalculateVariable = null;
        public delegate int VariableCalculationCallback(LegacyAbilityVariable abilityVariable);

        public LegacyAbilityVariable GetVariable(string id)
        {
            // Linear search that returns the first match, so a duplicate id hides later entries
            // with that id.
            foreach (LegacyAbilityVariable var in variables)
            {
                if (var.id == id)
                    return var;
            }
            // Throws rather than returning null, so callers may only ask for ids the asset
            // defines. GetCounter below behaves the same way.
            throw new System.ArgumentException("No variable with id " + id + " exists in " + name + "!");
        }

        public LegacyAbilityCounter GetCounter(string id)
        {
            foreach (LegacyAbilityCounter counter in counters)
            {
                if (counter.id == id)
                    return counter;
            }
            throw new System.ArgumentException("No counter with id " + id + " exists in " + name + "!");
        }

        /// <summary>
        /// Returns a steps variable, if one exists
        /// </summary>
        public LegacyAbilityVariable GetStepsVariable()
        {
            // Returns only the first Steps-typed variable, or null when there is none.
            for(int i = 0; i < variables.Length; i++)
            {
                if (variables[i].type == LegacyAbilityVariable.VariableType.Steps)
                    return variables[i];
            }
            return null;
        }

        public int CalculateVariable(string id, bool isUpgraded) => CalculateVariable(GetVariable(id), isUpgraded);
        public int CalculateVariable(LegacyAbilityVariable variable, bool isUpgraded)
        {
            // With no subscribers the null-conditional yields null and the base value is used.
            // Because the callback returns an int, any subscriber replaces the base value and must
            // return it itself to leave it unchanged. With several subscribers, the multicast
            // Invoke keeps only the last handler's result.
            var modifiedValue = onCalculateVariable?.Invoke(variable);
            return modifiedValue ?? variable.GetBaseValue(isUpgraded);
        }
    } 
}
