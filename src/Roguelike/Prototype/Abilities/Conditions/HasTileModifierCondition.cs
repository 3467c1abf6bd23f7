/*
 * A per-entity check applied to each entity hit by an impact. An entity passes when it has a
 * BeastBreakable component that carries a tile modifier of the type selected in the inspector. The
 * switch maps each TileModifierType member to its modifier class and asks the breakable whether it
 * has one. Entities without a breakable, and enum values with no matching case, fail.
 */
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class HasTileModifierCondition : RestrictedTargetBattleAbilityCondition
    {
        public TileModifierType modifier;
        protected override bool EvaluateCondition(Entity entity, BattleAbilityConditionData conditionData)
        {
            // Entities lacking a BeastBreakable skip the switch entirely and fall through to
            // false.
            if (entity.TryGetComponent(out BeastBreakable breakable))
            {
                // A new TileModifierType member needs its own case here; without one, that type
                // never matches and the check returns false.
                switch (modifier) {
                    // Each case breaks on a miss instead of returning, so every miss reaches the
                    // shared false at the end.
                    case TileModifierType.BonusAction:
                        if (breakable.HasTileModifier<BonusActionModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.BonusAmmo:
                        if (breakable.HasTileModifier<BonusAmmoModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.BonusCharge:
                        if (breakable.HasTileModifier<BonusChargeModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.Cracked:
                        if (breakable.HasTileModifier<CrackedModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.Explosive:
                        if (breakable.HasTileModifier<ExplosiveModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.Fragile:
                        if (breakable.HasTileModifier<FragileModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.Stunted:
                        if (breakable.HasTileModifier<StuntedModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.Unstable:
                        if (breakable.HasTileModifier<UnstableModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.WeakPoint:
                        if (breakable.HasTileModifier<WeakPointModifier>()) {
                            return true;
                        }
                        break;
                    case TileModifierType.Decay:
                        if (breakable.HasTileModifier<DecayModifier>()) {
                            return true;
                        }
                        break;
                }
            }
            // Reached on a miss, on an unmatched enum value or when there is no breakable; if
            // opposite is set, the base class turns this false into a pass for the entity.
            return false;
        }
    }
}
