/*
 * Builds a fresh run from starting values set in the inspector. Awake runs Init only when no game
 * state exists yet. Init creates the game state with its meta and narrative parts if missing,
 * resets every pool and replays unlock hooks. It then replaces the run state with a new one
 * holding empty inventory lists, starting stats, a new chance deck, starting nettle cards, relics
 * and weapons. Empty slots are null entries padded to the configured counts.
 */
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.RogueMovement;
using Data;
using Data.ProgressionPrototype.Tilemap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Galnefen;
using Galnefen.SaveSystem;
using Galnefen.SceneManagement;
using BeastBreaker.AssetManagement;
using BeastBreaker.Resources;
using BeastBreaker.Data;
using Galnefen.State;
using Data.Nettle;

namespace BeastBreaker.Roguelike.Prototype
{
    public class PrototypeStateInitializer : MonoBehaviour
    {
        [Header("Starting")]
        public List<SwordPartDefinition> startingWeapons;
        public List<RelicDefinition> startingRelics;
        public List<NettleCardDefinition> startingNettleCards;
        public int startingFragments = 0;

        [Header("Stats")]
        public int startingMainSlots = 4;
        public int startingSideSlots = 2;
        public int startingConsumableSlots = 3;
        public int startingCoins = 10;
        public int startingSparks = 6;
        public int startingHealth = 20;
        public int startingResets = 6;
        [Range(1, 100)]
        public int chanceDeckSize = 100;
        public int chanceDeckCopies = 1;

        private void Awake()
        {
            if(RoguelikeToolbox.I.gameState == null)
                Init();
        }

        public void Init()
        {
            var toolbox = RoguelikeToolbox.I;

            // Init metastate if it doesn't exist
            if(toolbox.gameState == null)
            {
                toolbox.gameState = new GameState()
                {
                    metaState = new MetaState(),
                    narrativeState = new NarrativeState()
                };
                // Unlock points start at startingFragments only when the game state is first
                // created; an existing state keeps its points.
                toolbox.gameState.metaState.unlockPoints.SetAmount(startingFragments);
            }

            // Reset all the pools
            foreach (var pool in toolbox.GetAllPools())
                pool.Init();

            // Replays OnUnlock for each node in the toolbox's meta state on every Init, not only
            // when the game state is first created.
            foreach (var n in toolbox.metaState.unlockedNodes)
                n.OnUnlock();

            var runState = new RunState();
            toolbox.gameState.runState = runState;

            // Set up inventory
            runState.inventory.equippedWeapons = new VoList<WeaponPart>();
            runState.inventory.sideWeapons = new VoList<WeaponPart>();
            runState.inventory.consumables = new VoList<Consumable>();
            if(runState.inventory.relics != null)
            {
                foreach (var r in runState.inventory.relics)
                {
                    r.Unequip();
                }

            }
            runState.inventory.relics = new VoList<Relic>();

            // Set up stats
            runState.avatar.weaponSlotCount.SetAmount(startingMainSlots);
            // Health and resets get new maximums with FillToMax, while the slot count, coins and
            // sparks have only their amounts set.
            runState.avatar.health.SetMax(startingHealth, ResourceMaxBehaviour.FillToMax);
            runState.avatar.resets.SetMax(startingResets, ResourceMaxBehaviour.FillToMax);
            runState.avatar.coins.SetAmount(startingCoins);
            runState.avatar.sparks.SetAmount(startingSparks);

            runState.avatar.randomChanceDeck = GetFreshRandomDeck();

            runState.avatar.nettleDeck = new VoList<NettleCard>(startingNettleCards.Select(x => new NettleCard(x)));

            // START ITEMS
            foreach (var r in startingRelics)
            {
                // Removes the definition from the relic pool, then adds its new Relic to the
                // inventory before equipping it.
                toolbox.relicPool.Remove(r);
                var relic = new Relic(r);
                runState.inventory.relics.Add(relic);
                relic.Equip();
            }

            foreach (var w in startingWeapons)
            {
                runState.inventory.equippedWeapons.Add(new SwordPart(w));
            }

            // Pads equipped weapons to startingMainSlots + 1 entries: with 4 slots and 1 starting
            // weapon, 4 nulls are added, making 5 entries.
            for (int i = runState.inventory.equippedWeapons.Count; i < startingMainSlots + 1; i++)
                runState.inventory.equippedWeapons.Add(null);

            for (int i = 0; i < startingSideSlots; i++)
                runState.inventory.sideWeapons.Add(null);

            for (int i = 0; i < startingConsumableSlots; i++)
                runState.inventory.consumables.Add(null);
        }

        /// <summary>
        /// Builds the deck that RandomChance draws from: numbers from 0 up to below 100 in steps of
        /// 100 / chanceDeckSize, then 100, shuffled. Size 100 gives a step of 1 and cards 0 to 100,
        /// 101 in all. Size 30 gives a step of 3 by integer division, so the cards are 0, 3, up to
        /// 99, plus 100.
        /// </summary>
        public Deck<int> GetFreshRandomDeck()
        {
            var randomDeck = new Deck<int>(chanceDeckCopies);
            int count = 100 / chanceDeckSize;
            for (int i = 0; i < 100; i+= count)
            {
                randomDeck.Add(i, 1);
            }
            randomDeck.Add(100, 1);
            randomDeck.Shuffle();

            return randomDeck;
        }
    }
}
