/*
 * Runtime weapon part state. The non-generic WeaponPart holds durability, the upgrade flag, the
 * definition, variable modifiers and attached enhancements, and derives display and repair status
 * from them. Create picks the concrete part class from the definition's type. The generic
 * WeaponPart<TDefinition, TAbility, TSlot> instantiates the base, upgraded and broken ability
 * prefabs and chooses the active one from broken and upgraded state. Abstract hooks let code
 * holding the base type reach those typed abilities. Upgrade, Repair, LoseDurability and the
 * methods built on them raise onStateChange.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;
using Galnefen.State;
using Object = UnityEngine.Object;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Fields shared by weapon part saves. definition is the definition asset's address, which
    /// typed LoadFrom resolves through the asset manager.
    /// </summary>
    [Serializable]
    [GeneratePropertyBag]
    public class WeaponPartSave
    {
        public bool isUpgraded;
        public ResourceSave durability;
        public string definition;
    }

    public abstract class WeaponPart : IGameStateData, IDisposable
    {
        /// <summary>
        /// The definition constructor resizes this to the definition's durability. For parts built
        /// without arguments, LoadFrom supplies it.
        /// </summary>
        public Resource durability = new Resource(0, 0);
        public bool isUpgraded;
        public WeaponPartDefinition definition;
        
        public abstract string slotName { get; }
        public abstract int slotIndex { get; }

        public WeaponType weaponType => definition.weaponType;
        public AssetReferenceSprite icon => definition.icon;
        public Color color => definition.color;
        public WeaponRarity rarity => definition.rarity;
        public int shopCost => definition.shopCost;
        public bool isIndestructible => definition.isIndestructible;
        /// <summary>
        /// An indestructible part is never broken, even with zero durability.
        /// </summary>
        public bool isBroken => durability.amount == 0 && !isIndestructible;
        public WeaponPartAppearanceData appearance => definition.appearance;
        public bool canBeUpgraded => !isUpgraded;
        /// <summary>
        /// Indestructible parts cannot be repaired. Other parts can be repaired whenever durability
        /// is below its maximum.
        /// </summary>
        public bool canBeRepaired => !isIndestructible && !durability.isAtMax;
        /// <summary>
        /// These virtual accessors call the abstract hooks, so code holding a WeaponPart still gets
        /// the generic subclass's typed ability. The subclass also hides them with typed new
        /// properties.
        /// </summary>
        public virtual WeaponPartAbility ability => GetUntypedAbility();
        public virtual WeaponPartAbility baseAbility => GetUntypedBaseAbility();
        public virtual WeaponPartAbility upgradedAbility => GetUntypedUpgradedAbility();
        public virtual WeaponPartAbility brokenAbility => GetUntypedBrokenAbility();
        /// <summary>
        /// Broken is checked first: a part that is broken and also upgraded, with display name
        /// Blade, shows Blade- rather than Blade+.
        /// </summary>
        public string displayName
        {
            get
            {
                if (isBroken) return definition.displayName + "-";
                if (isUpgraded) return definition.displayName + "+";
                return definition.displayName;
            }
        }
        public abstract bool canEnhance { get; }
        
        /// <summary>
        /// Raised only by durability and upgrade changes. Adding or removing modifiers or
        /// enhancements does not raise it.
        /// </summary>
        public event Action onStateChange;

        public abstract void Dispose();

        protected abstract WeaponPartAbility GetUntypedAbility();
        protected abstract WeaponPartAbility GetUntypedBaseAbility();
        protected abstract WeaponPartAbility GetUntypedUpgradedAbility();
        protected abstract WeaponPartAbility GetUntypedBrokenAbility();
        public abstract void WriteTo(object saveData);
        public abstract Task LoadFrom(object saveData, GroupedAssetManager assetManager);
        public abstract Type GetSaveDataType();

        /// <summary>
        /// Modifiers flagged removeAtEndOfBattle are dropped by ClearBattleModifiers. Others stay
        /// until RemoveVariableModifier is called.
        /// </summary>
        public System.Collections.Generic.List<NamedVariableModifier> variableModifiers { get; } = new System.Collections.Generic.List<NamedVariableModifier>();
        /// <summary>
        /// Maintained by Enhancement.Equip and Unequip. The list does not reject duplicates.
        /// </summary>
        public System.Collections.Generic.List<Enhancement> enhancements { get; } = new System.Collections.Generic.List<Enhancement>();

        /// <summary>
        /// A null definition throws a plain Exception. A definition type with no matching case
        /// throws NotImplementedException.
        /// </summary>
        public static WeaponPart Create(WeaponPartDefinition def)
        {
            if (def == null) throw new Exception("Unable to create WeaponPart from null WeaponPartDefinition");

            switch (def)
            {
                case SwordPartDefinition sword: return new SwordPart(sword);
                case BowPartDefinition bow: return new BowPart(bow);
                case HammerPartDefinition hammer: return new HammerPart(hammer);
                case DaggerPartDefinition dagger: return new DaggerPart(dagger);
            }

            throw new NotImplementedException($"Unsure how to create WeaponPart from {def.GetType()}");
        }

        public WeaponPart() { }

        /// <summary>
        /// The maximum is set first with ResourceMaxBehaviour.NoChange, then the amount is set
        /// explicitly, so a definition durability of 3 gives a part at 3 of 3. Indestructible parts
        /// get the value too.
        /// </summary>
        public WeaponPart(WeaponPartDefinition definition)
        {
            if (definition == null)
                throw new InvalidWeaponPartException(GetType().Name + " was passed a null WeaponPartDefinition");

            this.definition = definition;
            durability.SetMax(definition.durability, ResourceMaxBehaviour.NoChange);
            durability.SetAmount(definition.durability);
        }

        /// <summary>
        /// Runs at most once. It raises the maximum by one without changing the amount, for example
        /// 2 of 3 becomes 2 of 4, then calls Gain with its default argument.
        /// </summary>
        public void Upgrade()
        {
            if (isUpgraded) return;

            durability.GainMax(1, ResourceMaxBehaviour.NoChange);
            durability.Gain();
            isUpgraded = true;
            onStateChange?.Invoke();
        }

        /// <summary>
        /// Passes the amount straight to the resource and raises onStateChange even when nothing
        /// changed.
        /// </summary>
        public void Repair(int durabilityToRepair = 1)
        {
            durability.Gain(durabilityToRepair);
            onStateChange?.Invoke();
        }

        /// <summary>
        /// Repairs by the gap to the maximum, so a part at 1 of 4 calls Repair(3).
        /// </summary>
        public void RepairFully()
        {
            Repair(durability.max - durability.amount);
        }

        public void LoseDurability(int durabilityToLose = 1)
        {
            durability.Lose(durabilityToLose);
            onStateChange?.Invoke();
        }

        /// <summary>
        /// Loses the whole current amount, for example Lose(2) at 2 of 3, so isBroken becomes true
        /// unless the part is indestructible.
        /// </summary>
        public void Break()
        {
            LoseDurability(durability.amount);
        }

        public void AddVariableModifier(NamedVariableModifier modifier)
        {
            variableModifiers.Add(modifier);
        }

        public void RemoveVariableModifier(NamedVariableModifier modifier)
        {
            variableModifiers.Remove(modifier);
        }

        /// <summary>
        /// After RemoveAt, i is stepped back so the element that shifted into slot i is checked
        /// too. With [A*, B*, C], where the starred items are battle-only, A is removed, i returns
        /// to 0, B is removed, and then C is kept.
        /// </summary>
        public void ClearBattleModifiers()
        {
            for (var i = 0; i < variableModifiers.Count; i++)
            {
                if (!variableModifiers[i].removeAtEndOfBattle) continue;
                
                variableModifiers.RemoveAt(i);
                i--;
            }
        }

        public void AddEnhancement(Enhancement enhancement)
        {
            enhancements.Add(enhancement);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing when the enhancement is
        /// absent.
        /// </summary>
        public void RemoveEnhancement(Enhancement enhancement)
        {
            enhancements.Remove(enhancement);
        }

        /// <summary>
        /// Groups every attached enhancement's tooltip texts by trigger, in list order. Two
        /// enhancements that each add text for the same trigger give one entry with both texts. A
        /// part that cannot be enhanced returns an empty map regardless of its list.
        /// </summary>
        public System.Collections.Generic.Dictionary<AbilityTrigger, System.Collections.Generic.List<string>> GetTooltipMods()
        {
            var toolTipMods = new System.Collections.Generic.Dictionary<AbilityTrigger, System.Collections.Generic.List<string>>();
            if (!canEnhance) return toolTipMods;
            
            foreach (var optionDescription in enhancements.SelectMany(e => e.definition.tooltipMods))
            {
                if (!toolTipMods.ContainsKey(optionDescription.trigger))
                {
                    toolTipMods[optionDescription.trigger] = new System.Collections.Generic.List<string>();
                }
                toolTipMods[optionDescription.trigger].Add(optionDescription.text);
            }

            return toolTipMods;
        }

        /// <summary>
        /// Builds a fresh part through Create, so the copy gets its own ability instances. Upgrade
        /// runs before durability is overwritten, so the copy ends with this part's exact maximum
        /// and amount. The modifier entries are added to the copy's own list. Enhancements and
        /// onStateChange subscribers are not carried over.
        /// </summary>
        public WeaponPart GetCopy()
        {
            var copy = Create(definition);
            if (isUpgraded)
            {
                copy.Upgrade();
            }

            copy.durability.SetMax(durability.max, ResourceMaxBehaviour.NoChange);
            copy.durability.SetAmount(durability.amount);
            copy.variableModifiers.AddRange(variableModifiers);
            return copy;
        }

        /// <summary>
        /// Compares against this part's own definition asset.
        /// </summary>
        public bool IsFromDefinition(WeaponPartDefinition definition)
        {
            return this.definition == definition;
        }

        /// <summary>
        /// Uses the asset name, not displayName, so broken or upgraded suffixes do not appear.
        /// </summary>
        public override string ToString()
        {
            return $"{definition.name} (Instance)";
        }
    }

    /// <summary>
    /// Adds typed definition, ability and slot handling. Subclasses supply slot and canEnhance plus
    /// the save methods.
    /// </summary>
    public abstract class WeaponPart<TDefinition, TAbility, TSlot> : WeaponPart
        where TDefinition : WeaponPartDefinition<TAbility>
        where TAbility : WeaponPartAbility
        where TSlot : Enum
    {
        public abstract TSlot slot { get; }

        /// <summary>
        /// Scene instances created by InitAbilities and destroyed by Dispose. The upgraded and
        /// broken instances may be null.
        /// </summary>
        private TAbility _baseAbility;
        private TAbility _upgradedAbility;
        private TAbility _brokenAbility;
        
        /// <summary>
        /// Priority is broken, then upgraded, then base. A missing variant falls through: a broken,
        /// upgraded part with no broken prefab uses the upgraded ability. It throws only when no
        /// base ability exists, as before LoadFrom or after Dispose.
        /// </summary>
        public new TAbility ability
        {
            get
            {
                if (isBroken && _brokenAbility != null)
                    return _brokenAbility;

                if (isUpgraded && _upgradedAbility != null)
                    return _upgradedAbility;

                if (_baseAbility != null)
                    return _baseAbility;

                throw new InvalidWeaponPartException($"Must call LoadDependencies() on {GetType().Name} \"{displayName}\" prior to accessing ability property");
            }
        }

        /// <summary>
        /// The upgraded and broken accessors fall back to the base ability when their prefab was
        /// absent. baseAbility itself can be null before initialization.
        /// </summary>
        public new TAbility baseAbility => _baseAbility;
        public new TAbility upgradedAbility => _upgradedAbility ?? _baseAbility;
        public new TAbility brokenAbility => _brokenAbility ?? _baseAbility;

        public override string slotName => slot.ToString();
        /// <summary>
        /// Enum value minus one: a slot whose underlying value is 1 gives index 0.
        /// </summary>
        public override int slotIndex => Convert.ToInt32(slot) - 1;
        
        /// <summary>
        /// Null when the stored definition is not a TDefinition.
        /// </summary>
        protected TDefinition typedDefinition => definition as TDefinition;

        public WeaponPart() {}
        
        /// <summary>
        /// The base constructor has already set durability. InitAbilities needs the definition set,
        /// because it reads the prefabs through typedDefinition.
        /// </summary>
        public WeaponPart(TDefinition definition) : base(definition)
        {
            this.definition = definition;
            InitAbilities();
        }

        /// <summary>
        /// The upgraded and broken prefabs are optional. A missing base prefab throws
        /// InvalidWeaponPartException once all three prefabs have been checked.
        /// </summary>
        protected void InitAbilities()
        {
            _baseAbility = InstantiateAndInitializeAbility(typedDefinition.abilityPrefab, WeaponPartAbilityVariant.Base);
            _upgradedAbility = InstantiateAndInitializeAbility(typedDefinition.upgradedAbilityPrefab, WeaponPartAbilityVariant.Upgraded);
            _brokenAbility = InstantiateAndInitializeAbility(typedDefinition.brokenAbilityPrefab, WeaponPartAbilityVariant.Broken);

            if (_baseAbility == null)
                throw new InvalidWeaponPartException($"WeaponPart {definition.name} \"{displayName}\" is missing a base ability");
        }

        /// <summary>
        /// Destroys each ability's GameObject and clears the field, so repeat calls are harmless.
        /// Reading ability afterwards throws.
        /// </summary>
        public override void Dispose()
        {
            if (_baseAbility != null)
            {
                Object.Destroy(_baseAbility.gameObject);
                _baseAbility = null;
            }
            if (_brokenAbility != null)
            {
                Object.Destroy(_brokenAbility.gameObject);
                _brokenAbility = null;
            }
            if (_upgradedAbility != null)
            {
                Object.Destroy(_upgradedAbility.gameObject);
                _upgradedAbility = null;
            }
        }

        protected override WeaponPartAbility GetUntypedAbility()
        {
            return ability;
        }

        protected override WeaponPartAbility GetUntypedBaseAbility()
        {
            return baseAbility;
        }

        protected override WeaponPartAbility GetUntypedUpgradedAbility()
        {
            return upgradedAbility;
        }

        protected override WeaponPartAbility GetUntypedBrokenAbility()
        {
            return brokenAbility;
        }

        /// <summary>
        /// Each instance learns its owning part and variant, and DontDestroyOnLoad keeps it across
        /// scene loads until Dispose destroys it.
        /// </summary>
        private TAbility InstantiateAndInitializeAbility(TAbility prefab, WeaponPartAbilityVariant variant)
        {
            if (prefab == null) return null;
                
            var ability = Object.Instantiate(prefab);
            ability.Initialize(this, variant);
            Object.DontDestroyOnLoad(ability);
            return ability;
        }
    }

    /// <summary>
    /// Thrown when a part has a null definition, lacks a base ability, or has its ability read
    /// before abilities exist.
    /// </summary>
    public class InvalidWeaponPartException : Exception
    {
        public InvalidWeaponPartException() { }
        public InvalidWeaponPartException(string message) : base(message) { }
        public InvalidWeaponPartException(string message, Exception inner) : base(message, inner) { }
    }
}
