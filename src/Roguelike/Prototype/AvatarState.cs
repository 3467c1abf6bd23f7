/*
 * Holds the avatar's per-run stats as Resources, its nettle card deck and five stat modifier
 * groups, next to a save class listing the fields that get persisted. Health changes go through
 * Heal, HealFully and Damage. RandomChance turns a percent chance into a pass or fail by drawing
 * from randomChanceDeck, so the odds depend on how that deck was filled.
 */
using Data.Nettle;
using System.Collections.Generic;
using UnityEngine;
using Galnefen.State;
using BeastBreaker.Resources;
using BeastBreaker.Data;

namespace BeastBreaker.Roguelike.Prototype
{
    [System.Serializable]
    public class AvatarStateSave
    {
        public ResourceSave weaponSlotCount;
        public ResourceSave health;
        public ResourceSave sparks;
        public ResourceSave coins;
        public ResourceSave lootCores;
        public List<NettleCardSave> nettleDeck;
        public VariableModifierGroupSave damageModifiers;
        public VariableModifierGroupSave chargeModifiers;
        public VariableModifierGroupSave avatarStepModifiers;
        public VariableModifierGroupSave projectileStepModifiers;
        public VariableModifierGroupSave pickupRadiusModifiers;
    }

    [System.Serializable]
    public class AvatarState : GameStateData<AvatarStateSave>
    {
        public Resource weaponSlotCount = new Resource(4, -1);
        public Resource health = new Resource(20, 20);
        public Resource sparks = new Resource(0);
        public Resource coins = new Resource(0);
        public Resource lootCores = new Resource(1);
        public Resource resets = new Resource(0);
        public VoList<NettleCard> nettleDeck;

        public VariableModifierGroup damageModifiers = new VariableModifierGroup();
        public VariableModifierGroup chargeModifiers = new VariableModifierGroup();
        public VariableModifierGroup avatarStepModifiers = new VariableModifierGroup();
        public VariableModifierGroup projectileStepModifiers = new VariableModifierGroup();
        public VariableModifierGroup pickupRadiusModifiers = new VariableModifierGroup();

        public Deck<int> randomChanceDeck;

        public void Heal(int healAmount = 1)
        {
            health.Gain(healAmount);
        }

        public void HealFully()
        {
            // Heals by the gap to the maximum, so 13 of 20 health heals 7 and full health heals 0.
            Heal(health.max - health.amount);
        }

        public void Damage(int damage = 1)
        {
            health.Lose(damage);
        }

        /// <summary>
        /// Draws the next number and passes when chance is at least that number. A chance of 0 or
        /// less always fails, even when a 0 is drawn. With the 0 to 100 deck that
        /// GetFreshRandomDeck builds at size 100, chance 30 passes on draws 0 through 30.
        /// </summary>
        public bool RandomChance (int chance)
        {
            int n = randomChanceDeck.Draw();
            bool pass = chance >= n;
            if (chance <= 0)
            {
                pass = false;
            }
            return pass;
        }
    }
}
