/*
 * An inspector-serializable source for an integer, chosen by mode: a fixed constant, an
 * AbilityVariable or an AbilityCounter. The inspector shows only the field that matches the mode.
 * currentValue dispatches on mode to the matching getter, and each getter throws if it is called
 * while a different mode is set.
 */
using System;
using UnityEngine;
using BeastBreaker.Player.Abilities;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    [Serializable]
    public class AbilityVariableReference
    {
        public enum Mode
        {
            Constant,
            Variable,
            Counter,
        }

        public Mode mode;
        
        [SerializeField]
        [ShowIfEnum(nameof(mode), nameof(Mode.Constant))]
        private int _value;

        [SerializeField]
        [ShowIfEnum(nameof(mode), nameof(Mode.Variable))]
        private AbilityVariable variable;

        [SerializeField]
        [ShowIfEnum(nameof(mode), nameof(Mode.Counter))]
        private AbilityCounter counter;
        
        /// <summary>
        /// Constant mode always counts as valid; Variable and Counter modes need their target
        /// assigned, because currentValue reads through it.
        /// </summary>
        public bool isValid => mode switch
        {
            Mode.Variable => variable != null,
            Mode.Counter => counter != null,
            _ => true,
        };

        public AbilityVariableReference(int value)
        {
            mode = Mode.Constant;
            _value = value;
        }
        public AbilityVariableReference(AbilityVariable variable)
        {
            mode = Mode.Variable;
            this.variable = variable;
        }
        public AbilityVariableReference(AbilityCounter counter)
        {
            mode = Mode.Counter;
            this.counter = counter;
        }
        /// <summary>
        /// Sets only the mode and leaves the target unassigned, so in Variable or Counter mode
        /// isValid stays false until a target is assigned in the inspector.
        /// </summary>
        public AbilityVariableReference(Mode mode)
        {
            this.mode = mode;
        }
        public int GetConstantValue()
        {
            if (mode != Mode.Constant)
                throw new Exception("AbilityVariableReference: Trying to get constant value, but this is not in constant mode.");
            return _value;
        }
        public int GetCounterValue()
        {
            if (mode != Mode.Counter)
                throw new Exception("AbilityVariableReference: Trying to get counter value, but this is not in counter mode.");
            return counter.value;
        }
        public AbilityVariable GetVariable()
        {
            if (mode != Mode.Variable)
                throw new Exception("AbilityVariableReference: Trying to get variable value, but this is not in variable mode.");
            return variable;
        }

        /// <summary>
        /// The default arm is reached only for a mode value outside the three enum members, such as
        /// one cast from an int.
        /// </summary>
        public int currentValue => mode switch {
            Mode.Constant => GetConstantValue(),
            Mode.Counter => GetCounterValue(),
            Mode.Variable => GetVariable().currentValue,
            _ => throw new NotImplementedException($"VariableReference mode {mode} not implemented!")
        };
    }
}
