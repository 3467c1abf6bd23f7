/*
 * A named ability number with an optional upgraded base and an optional frozen value. The frozen
 * value holds a result computed once through the owning variable data, until Unfreeze clears it.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Data
{
    [Serializable]
    public class LegacyAbilityVariable
    {
        /// <summary>
        /// -1 marks "no upgraded value", so GetBaseValue then returns baseValue even when upgraded.
        /// </summary>
        [SerializeField] int upgradedBaseValue = -1;
        public string id;
        [SerializeField]
        public int baseValue;
        public VariableType type = VariableType.Default;

        public int? frozenValue { get; private set; } = null;
        public bool isFrozen => frozenValue != null;
        public int GetBaseValue(bool isUpgraded)
        {
            return isUpgraded && upgradedBaseValue != -1
                ? upgradedBaseValue
                : baseValue;
        }
        public void Freeze(LegacyAbilityVariableData variableData, bool isUpgraded)
        {
            frozenValue = variableData.CalculateVariable(id, isUpgraded);
        }
        public void Unfreeze()
        {
            frozenValue = null;
        }
        public enum VariableType
        {
            Default,
            Steps,
            Damage
        }
    }
}
