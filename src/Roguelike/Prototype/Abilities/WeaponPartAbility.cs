/*
 * Abilities driven by a weapon part. The non-generic base keeps the part and its variant (base,
 * upgraded or broken), takes its icon and name from the part, and serves named variable modifiers
 * stored on the part. The generic subclass adds a strongly typed weaponPart and checks the part's
 * type before handing off to the base Initialize. Initialize must run before any member that reads
 * weaponPart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Battle.Abilities;
using BeastBreaker.Battle.WeaponParts;
using BeastBreaker.Data;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public abstract class WeaponPartAbility : Ability
    {
        private WeaponPartAbilityVariant variant;
        public override AssetReferenceSprite icon => weaponPart.icon;
        public override string displayName => weaponPart.displayName;
        public override bool usesCharge => chargeCost > 0;
        public override bool isBaseAbility => variant == WeaponPartAbilityVariant.Base;
        public override bool isUpgradedAbility => variant == WeaponPartAbilityVariant.Upgraded;
        public override bool isBrokenAbility => variant == WeaponPartAbilityVariant.Broken;

        public WeaponPart weaponPart { get; protected set; }
        
        public virtual void Initialize(WeaponPart weaponPart, WeaponPartAbilityVariant variant)
        {
            this.weaponPart = weaponPart;
            this.variant = variant;
        }
        
        /// <summary>
        /// Filters the part's modifiers by name; AbilityVariable calls this with its object name,
        /// and each call builds a new list.
        /// </summary>
        public override List<IAbilityVariableModifier> GetVariableModifiers(string variableName)
        {
            return weaponPart.variableModifiers
                .Where(vm => vm.variableName == variableName)
                .Select(vm=>vm as IAbilityVariableModifier)
                .ToList();
        }

        /// <summary>
        /// Modifiers are added to and removed from the weapon part, not this ability.
        /// </summary>
        public override void AddVariableModifier(NamedVariableModifier modifier)
        {
            weaponPart.AddVariableModifier(modifier);
        }

        public override void RemoveVariableModifier(NamedVariableModifier modifier)
        {
            weaponPart.RemoveVariableModifier(modifier);
        }
    }
    
    public abstract class WeaponPartAbility<TWeaponPart> : WeaponPartAbility where TWeaponPart : WeaponPart
    {
        /// <summary>
        /// Hides the base weaponPart property; Initialize sets both, so reads through either type
        /// see the same part.
        /// </summary>
        public TWeaponPart weaponPart { get; private set; }

        public virtual void Initialize(TWeaponPart weaponPart, WeaponPartAbilityVariant variant)
        {
            this.weaponPart = weaponPart;
            base.Initialize(weaponPart, variant);
        }

        public override void Initialize(WeaponPart weaponPart, WeaponPartAbilityVariant variant)
        {
            // Rejects a part of the wrong type before any state is set.
            if (!(weaponPart is TWeaponPart))
                throw new InvalidWeaponPartTypeException($"WeaponPart of type {weaponPart.GetType()} is not of expected type {typeof(TWeaponPart)}");
            // Resolves to the typed overload, which sets the typed property and then calls the
            // base overload directly.
            Initialize(weaponPart as TWeaponPart, variant);

        }
    }

    /// <summary>
    /// Thrown by the generic Initialize when the part's runtime type does not match the expected
    /// type.
    /// </summary>
    public class InvalidWeaponPartTypeException : Exception
    {
        public InvalidWeaponPartTypeException() { }
        public InvalidWeaponPartTypeException(string message) : base(message) { }
        public InvalidWeaponPartTypeException(string message, Exception inner) : base(message, inner) { }
    }
}
