/*
 * Serializable pointer to an int that is a fixed constant, a named variable or a named counter on
 * some variable data, resolved by GetValue. The parameterless and string constructors choose
 * Variable mode, and the int constructor chooses Constant.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    [System.Serializable]
    public class LegacyAbilityVariableReference
    {
        [SerializeField] Mode mode;
        [SerializeField] string id;
        [SerializeField] int value;

        public LegacyAbilityVariableReference()
        {
            mode = Mode.Variable;
        }

        public LegacyAbilityVariableReference(string id)
        {
            mode = Mode.Variable;
            this.id = id;
        }

        public LegacyAbilityVariableReference(int defaultValue)
        {
            mode = Mode.Constant;
            value = defaultValue;
        }

        public LegacyAbilityVariableReference(Mode mode) => this.mode = mode;

        public int GetValue(LegacyAbilityVariableData variableData, bool isUpgraded)
        {
            switch (mode)
            {
                case Mode.Constant:
                    return value;
                case Mode.Variable:
                    var variable = variableData.GetVariable(id);
                    // A frozen value wins. Otherwise the value is recalculated on every call, so
                    // current calculation callbacks apply each time.
                    return variable.frozenValue ?? variableData.CalculateVariable(variable, isUpgraded);
                case Mode.Counter:
                    // Counters ignore isUpgraded and return the current runtime value.
                    return variableData.GetCounter(id).value;
                default:
                    throw new System.NotImplementedException($"VariableReference mode {mode} not implemented!");
            }
        }

        public string GetId() => id;

        public Mode GetMode() => mode;

        public enum Mode
        { Constant = 0, Variable, Counter }
    }
}
