using System;
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.AddressableAssets;
using TMPro;
using BeastBreaker.Pickups;
using Galnefen.AssetManagement;
using BeastBreaker.Player.Abilities;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    /// <summary>
    /// Base for abilities: derived classes supply the resource rules, and Awake gathers variables
    /// and counters from its children.
    /// </summary>
    public abstract class Ability : AddressableMonoBehaviour
    {
        public AbilityMovementType movementType;

        public abstract AssetReferenceSprite icon { get; }
        public abstract string displayName { get; }

        public AbilityTooltip[] tooltips = new AbilityTooltip[0];

        // ********* RESOURCE BALANCING DATA ********* 

        // charge
        public virtual int baseChargeCost => 0;
        public virtual bool usesCharge => false;

        // ammo
        public virtual bool usesAmmo => false;
        public virtual int baseAmmoCost => 0;
        public Resource ammoCost { get; private set; }
        public virtual bool usesKnives => false;
        public virtual bool usesAllKnivesAtOnce => false;
        public virtual int maxKnifeCount => 0;
        public Resource knives { get; private set; }

        // inertia
        public virtual bool usesInertia => false;
        public Resource inertia { get; private set; }

        public virtual int weaponResourceCount => 0;

        // ******* BROKEN/UPGRADE ABILITY DATA *******

        public virtual bool isBaseAbility => true;
        public virtual bool isUpgradedAbility => false;
        public virtual bool isBrokenAbility => false;

        // ********* ABILITY VARIABLE DATA ********* 

        public virtual int damage => GetVariableValue("Damage");
        /// <summary>
        /// Missing variables read as 0 rather than throwing.
        /// </summary>
        public virtual int steps => GetVariableValue("Steps");
        public virtual int chargeCost => GetVariableValue("ChargeCost");
        public virtual AbilityVariable chargeCostVariable => TryGetVariable("ChargeCost");

        /// <summary>
        /// An array of variables used by this Ability. Automatically found on Awake from the ability and its children.
        /// </summary>
        public System.Collections.Generic.IEnumerable<AbilityVariable> variables { get; private set; }
        public System.Collections.Generic.IEnumerable<AbilityCounter> counters { get; private set; }

        void Awake()
        {
            // Found once in Awake, so variables or counters added to the hierarchy later are not
            // picked up.
            variables = GetComponentsInChildren<AbilityVariable>();
            counters = GetComponentsInChildren<AbilityCounter>();

            ammoCost = new Resource(baseAmmoCost);
            // Knives start full at their maximum count.
            knives = new Resource(maxKnifeCount, maxKnifeCount);

            inertia = new Resource(0);
        }

        /// <summary>
        /// Returns an Ability Variable of given name.
        /// </summary>
        public AbilityVariable GetVariable(string name)
        {
            foreach (AbilityVariable variable in variables)
            {
                if (variable.name == name)
                    return variable;
            }

            // Throws when there is no match; TryGetVariable catches this and returns null.
            throw new System.ArgumentException($"No variable named \"{name}\" exists in Ability \"{this.name}\"!"); // we could return null instead, but thats frowned upon
        }

        /// <summary>
        /// Returns an Ability Counter of given name.
        /// </summary>
        public AbilityCounter GetCounter(string name)
        {
            foreach (AbilityCounter counter in counters)
            {
                if (counter.name == name)
                    return counter;
            }

            throw new System.ArgumentException($"No counter named \"{name}\" exists in Ability \"{this.name}\"!"); // we could return null instead, but thats frowned upon
        }

        /// <summary>
        /// Returns an Ability Variable of given name, or null if there is none.
        /// </summary>
        private AbilityVariable TryGetVariable(string name)
        {
            // Catches any exception from GetVariable, not only the missing-name case.
            try
            {
                return GetVariable(name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the current value of the Ability Variable of given name, or 0 if there is none.
        /// </summary>
        private int GetVariableValue(string name)
        {
            var var = TryGetVariable(name);
            if (var != null)
                return var.currentValue;

            return 0;
        }

        public virtual System.Collections.Generic.List<IAbilityVariableModifier> GetVariableModifiers(string variableName)
            => new System.Collections.Generic.List<IAbilityVariableModifier>();

        public virtual void AddVariableModifier(NamedVariableModifier modifier)
            => throw new NotImplementedException();

        public virtual void RemoveVariableModifier(NamedVariableModifier modifier)
            => throw new NotImplementedException();
    }
}
