/*
 * Holds a consumable at run time: its remaining uses as a Resource, its own copy of the
 * definition's ability, and save and load through ConsumableSave, which keeps the definition's
 * address and the uses. Both the definition constructor and LoadFrom set up uses before calling
 * InitAbility, which subscribes to uses reaching zero. When that happens, OnUsedUp nulls the
 * item's inventory slot and disposes it, unsubscribing and destroying the ability's GameObject.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen.AssetManagement;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype
{
    [Serializable]
    [Unity.Properties.GeneratePropertyBag]
    public class ConsumableSave
    {
        public ResourceSave uses;
        public string definition;
    }

    public class Consumable : BaseGameStateData<ConsumableSave>, IDisposable
    {
        public Resource uses { get; private set; }

        public ConsumableAbility ability;

        public string assetName => definition.name;

        public string displayName => definition.displayName;
        public UnityEngine.AddressableAssets.AssetReferenceSprite icon => definition.icon;
        public int shopCost => definition.shopCost;

        private ConsumableDefinition definition;

        public Consumable()
        {
        }

        public Consumable(ConsumableDefinition definition)
        {
            this.definition = definition;

            uses = new Resource(definition.uses, definition.uses);

            InitAbility();
        }

        private void InitAbility()
        {
            // The zero handler is attached before the null-ability check, so an item without an
            // ability is still removed once its uses run out.
            uses.onBecomeZero += OnUsedUp;

            if (definition.ability == null)
            {
                Debug.LogWarning("Consumable " + displayName + " does not have an ability!");
                return;
            }

            // Each consumable gets its own copy of the ability asset, which survives scene loads
            // until Dispose destroys it.
            ability = UnityEngine.Object.Instantiate(definition.ability);
            ability.Initialize(this);
            UnityEngine.Object.DontDestroyOnLoad(ability);
        }

        public void Dispose()
        {
            uses.onBecomeZero -= OnUsedUp;

            if (ability != null)
            {
                UnityEngine.Object.Destroy(ability.gameObject);
            }
        }

        private void OnUsedUp(ResourceChangeRecord record)
        {
            // The item is found by reference and its slot set to null rather than removed, so
            // other items keep their positions.
            var consumables = RoguelikeToolbox.I.gameState.runState.inventory.consumables;
            var index = consumables.IndexOf(this);
            consumables[index] = null;
            Dispose();
        }

        public override void WriteTo(ConsumableSave saveData)
        {
            saveData.definition = definition.address;
            // The nested uses save is created only when the caller passed none.
            saveData.uses ??= new ResourceSave();
            uses.WriteTo(saveData.uses);
        }

        public override async Task LoadFrom(ConsumableSave saveData, GroupedAssetManager assetManager)
        {
            var consumableDef = await assetManager.Load<UnityEngine.Object>(saveData.definition);
            definition = consumableDef as ConsumableDefinition;

            // uses must exist before its own LoadFrom can be awaited, and the definition is set
            // first so InitAbility can read its ability.
            uses = new Resource(0, -1);
            await uses.LoadFrom(saveData.uses, assetManager);
            
            InitAbility();
        }
    }
}
