/*
 * An integer ability stat whose value is recomputed on every read. Each read starts from baseValue
 * and gathers modifiers from three places: components on the same object, avatar modifier pools
 * picked by the stat's type, and the parent Ability, looked up by this object's name. It sorts
 * them by priority and applies each in turn. Freeze snapshots the computed value, so later reads
 * return it until Unfreeze. GetRelativeValue compares the current value with the base value to
 * rate the change as better, worse or neutral.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Battle.Abilities;
using BeastBreaker.Data;
using BeastBreaker.Systems;
using UnityEngine.Serialization;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class AbilityVariable : MonoBehaviour
    {
        public enum Type
        {
            Default,
            Damage,
            Steps,
            Charge
        }

        public enum ValueChangeJudgement
        {
            Neutral,
            HigherIsBetter,
            LowerIsBetter,
        }

        public int baseValue;

        public Type type;
        
        public ValueChangeJudgement valueJudgement = ValueChangeJudgement.HigherIsBetter;

        /// <summary>
        /// Awake must run before this is read, because ability and authoredModifiers are set there
        /// and are used below.
        /// </summary>
        public int currentValue { get
        {
            if (isFrozen)
            {
                return frozenCurrentValue;
            }
            var value = baseValue;
            var modifiers = new List<IAbilityVariableModifier>();

            modifiers.AddRange(authoredModifiers.Where(m => m.ShouldApplyModifier()));
            var avatar = RoguelikeToolbox.I.gameState.runState.avatar;

            switch (type)
            {
                case Type.Steps:
                    // Step modifiers come from two separate avatar pools: one for abilities that
                    // move the avatar itself and one for everything else.
                    if (ability.movementType == AbilityMovementType.Self)
                    {
                        modifiers.AddRange(avatar.avatarStepModifiers.GetActiveModifiers());
                    }
                    else
                    {
                        modifiers.AddRange(avatar.projectileStepModifiers.GetActiveModifiers());
                    }
                    break;
                case Type.Damage:
                    modifiers.AddRange(avatar.damageModifiers.GetActiveModifiers());
                    break;
                case Type.Charge:
                    modifiers.AddRange(avatar.chargeModifiers.GetActiveModifiers());
                    break;
            }
            
            // Ability-level modifiers are matched by this GameObject's name, so renaming the
            // object changes which modifiers apply.
            modifiers.AddRange(ability.GetVariableModifiers(name));
            
            // The lowest priority applies first; List.Sort is not stable, so the order among equal
            // priorities is not guaranteed.
            modifiers.Sort((a,b) => a.GetPriority().CompareTo(b.GetPriority()));

            foreach (var modifier in modifiers)
            {
                // Each modifier receives the previous result, so order matters: with base 4,
                // adding 2 then doubling gives 12, while doubling then adding 2 gives 10.
                value = modifier.ApplyModifier(value);
            }
            return value;
        }}

        private IAbilityVariableModifier[] authoredModifiers;

        public RelativeValue relativeValue => GetRelativeValue(currentValue, baseValue, valueJudgement);

        private int frozenCurrentValue;
        
        public bool isFrozen { get; private set; }

        public Ability ability { get; private set; }

        private void Awake()
        {
            ability = GetComponentInParent<Ability>();
            authoredModifiers = GetComponents<IAbilityVariableModifier>();
        }

        public void Freeze()
        {
            // Captures the fully modified value at this moment; modifier changes are ignored until
            // Unfreeze.
            frozenCurrentValue = currentValue;
            isFrozen = true;
        }

        public void Unfreeze()
        {
            isFrozen = false;
        }

        /// <summary>
        /// With HigherIsBetter, current 5 and base 3 gives Better, while current 2 gives Worse;
        /// equal values or a Neutral judgement give Neutral.
        /// </summary>
        public static RelativeValue GetRelativeValue(int currentValue, int baseValue, ValueChangeJudgement changeJudgement) {
            if (changeJudgement == ValueChangeJudgement.Neutral) {
                return RelativeValue.Neutral;
            }
            if (currentValue == baseValue) {
                return RelativeValue.Neutral;
            }
            if (currentValue > baseValue) {
                return changeJudgement == ValueChangeJudgement.HigherIsBetter
                    ? RelativeValue.Better
                    : RelativeValue.Worse;
            }
            return changeJudgement == ValueChangeJudgement.LowerIsBetter
                ? RelativeValue.Better
                : RelativeValue.Worse;
        }
    }
}
