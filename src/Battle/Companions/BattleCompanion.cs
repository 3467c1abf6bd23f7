/*
 * Base for companions whose Execute runs an async ability. Setting isUsed raises onUsedChanged
 * with the new value, and companionData exposes the serialized CompanionData.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
    public abstract class BattleCompanion : MonoBehaviour
    {
        private bool isUsedInternal;
        [SerializeField] private CompanionData companion;
        [FMODUnity.EventRef] public string appearSound;
        public event Action<bool> onUsedChanged;

        public bool isUsed
        {
            get => isUsedInternal;
            set
            {
                // The event fires on every assignment, even when the value is unchanged.
                isUsedInternal = value;
                onUsedChanged?.Invoke(value);
            }
        }

        public CompanionData companionData => companion;
        public abstract Task Execute();
    }
}
