/*
 * Holds a consumable's use count, built from its data, and a per-turn used flag that notifies
 * listeners through onSetUsedState whenever it is assigned.
 */
using System;
using BeastBreaker.Data;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Resources;
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Battle.Consumables {
    public class LegacyConsumable : AddressableMonoBehaviour {
        public Resource uses { get; private set; }

        public Action<bool> onSetUsedState;

        public LegacyConsumableData data;
        public LegacyConsumableAbility ability;

        private bool _usedThisTurn;
        public bool usedThisTurn {
            get => _usedThisTurn;
            // The callback fires on every assignment, even when the value is unchanged.
            set {
                _usedThisTurn = value;
                onSetUsedState?.Invoke(value);
            }
        }

        private async void Awake() {
            uses = new Resource(data.uses, data.uses, false);
            usedThisTurn = false;
        }
    }
}
