/*
 * Plans one of four shark attacks from the avatar's quadrant and which core parts survive.
 * SetupTurn then orients the beast through the flip constraint and plays the attack animation.
 * Three of the attacks regenerate a scale tile when its core is alive and place a one-shot attack
 * trigger on that scale. Hitting the trigger plays an opening animation and rewards the avatar
 * with an action or with charge, depending on the equipped weapon. Leftover triggers are removed
 * when the turn resolves or the shark is stunned.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Animation;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Brains
{
    public class RiggedSharkBrain : BeastBrain
    {
        public FlipConstraint flipConstraint;
        
        [RequireReference]
        public TileData dorsalScale1;
        [RequireReference]
        public TileData coreBody1;
        [RequireReference]
        public TileData tailScale1;
        [RequireReference]
        public TileData coreTail;
        [RequireReference]
        public TileData dorsalScale2;
        [RequireReference]
        public TileData coreBody2;

        [RequireReference] 
        public TooltipData actionsTooltipData;
        [RequireReference]
        public TooltipData chargeTooltipData;

        /// <summary>
        /// Evaluated on every read, so the tooltip follows the weapon selected when each trigger is
        /// added.
        /// </summary>
        private TooltipData tooltipData => avatarHasActions ? actionsTooltipData : chargeTooltipData;
        /// <summary>
        /// Only the sword and hammer count as action weapons; every other weapon gets the charge
        /// reward.
        /// </summary>
        private bool avatarHasActions => GlobalGameData.I.avatarData.equipment.selectedWeapon == WeaponType.Sword
                                         || GlobalGameData.I.avatarData.equipment.selectedWeapon == WeaponType.Hammer;

        public override async Task PlanTurn()
        {
            // Center is checked before the south quadrant. Each attack needs its own core alive,
            // and any dead core falls back to Cross Attack, the only attack without a trigger.
            if (IsAvatarInArea(ArenaArea.CenterOfArena))
            {
                if (IsBeastPartAlive(coreBody2))
                    plan = "Center Snaps";
                else
                    plan = "Cross Attack";
            }
            else if (IsAvatarInArea(ArenaArea.SouthQuadrant))
            {
                if (IsBeastPartAlive(coreBody1))
                    plan = "Corner Bite";
                else 
                    plan = "Cross Attack";
            }
            else if (IsBeastPartAlive(coreTail))
            {
                plan = "Tail Strike";
            }
            else
            {
                plan = "Cross Attack";
            }
        }

        public override async Task SetupTurn()
        {
            // Both flips are cleared first so the previous turn's orientation never carries over.
            // Each branch below then sets at most one axis.
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
            if (plan == "Corner Bite")
            {
                if (IsAvatarInArea(ArenaArea.EastQuadrant))
                {
                    flipConstraint.data.flipHorizontally = true;
                }
                beast.animator.SetTrigger("Play Corner Bite");
                // The core is checked again at setup time. If it is dead the scale isn't
                // regenerated, but the trigger is still added, and a regeneration is awaited
                // before the trigger is added.
                if (IsBeastPartAlive(coreBody1))
                {
                    await RegenerateBeastPart(dorsalScale1);
                }

                AddAttackTrigger(dorsalScale1, async () =>
                {
                    beast.animator.SetTrigger("Open Corner Bite");
                    GiveTriggerBonus();
                    RemoveTrigger(dorsalScale1);
                }, tooltipData);
            }
            else if (plan == "Center Snaps")
            {
                beast.animator.SetTrigger("Play Center Snaps");
                if (IsBeastPartAlive(coreBody2))
                {
                    await RegenerateBeastPart(dorsalScale2);
                }

                AddAttackTrigger(dorsalScale2, async () =>
                {
                    // Reuses the corner bite opening trigger, with the constraint flipped
                    // vertically.
                    flipConstraint.data.flipVertically = true;
                    beast.animator.SetTrigger("Open Corner Bite");
                    GiveTriggerBonus();
                    RemoveTrigger(dorsalScale2);
                }, tooltipData);
            }
            else if (plan == "Tail Strike")
            {
                if (IsAvatarInArea(ArenaArea.WestQuadrant))
                {
                    flipConstraint.data.flipHorizontally = true;
                }
                beast.animator.SetTrigger("Play Tail Strike");
                if (IsBeastPartAlive(coreTail))
                {
                    await RegenerateBeastPart(tailScale1);
                }

                AddAttackTrigger(tailScale1, async () =>
                {
                    beast.animator.SetTrigger("Open Tail Strike");
                    GiveTriggerBonus();
                    RemoveTrigger(tailScale1);
                }, tooltipData);
            }
            else
            {
                // The cross attack flips vertically only for an avatar in both the west and north
                // quadrants, and horizontally in every other case.
                if (IsAvatarInArea(ArenaArea.WestQuadrant) && IsAvatarInArea(ArenaArea.NorthQuadrant))
                {
                    flipConstraint.data.flipVertically = true;
                }
                else
                {
                    flipConstraint.data.flipHorizontally = true;
                }
                beast.animator.SetTrigger("Play Cross Attack");
            }
        }

        /// <summary>
        /// Gives +1 action to sword or hammer users and +15 charge to everyone else, shown as a
        /// stamp at the avatar's position within the arena bounds. The gain is started with
        /// FireAndForget, so the trigger callback doesn't wait for it.
        /// </summary>
        private void GiveTriggerBonus()
        {
            if (avatarHasActions)
            {
                BBToolbox.I.stamps.Stamp("+1 Action!", Color.yellow, VoSingleton<FightManager>.I.avatar.transform.position,
                    BBToolbox.I.visualSettings.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
                Galnefen.AsyncUtils.FireAndForget(() => VoSingleton<FightManager>.I.avatar.actions.Gain(1));
            }
            else
            {
                BBToolbox.I.stamps.Stamp("+15 Charge!", Color.cyan, VoSingleton<FightManager>.I.avatar.transform.position,
                    BBToolbox.I.visualSettings.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
                Galnefen.AsyncUtils.FireAndForget(() => VoSingleton<FightManager>.I.avatar.charge.Gain(15));
            }
        }

        public override async Task ResolveTurn()
        {
            // Clears any scale trigger the avatar didn't hit this turn.
            RemoveAllTriggers();
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
            // A stun also removes the triggers, so a stunned shark offers no bonus.
            if (condition is StunCondition)
                RemoveAllTriggers();
        }

        public override void Unflip()
        {
            Debug.Log("Shark unflip!");
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
        }

        private void RemoveAllTriggers()
        {
            // Each scale is checked first because a turn registers at most one of the three
            // triggers.
            if (HasTrigger(dorsalScale1)) RemoveTrigger(dorsalScale1);
            if (HasTrigger(dorsalScale2)) RemoveTrigger(dorsalScale2);
            if (HasTrigger(tailScale1)) RemoveTrigger(tailScale1);
        }
    }
}
