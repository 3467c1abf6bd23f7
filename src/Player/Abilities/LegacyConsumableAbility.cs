/*
 * Ability tied to a consumable found on a parent object in Awake; when the avatar's ability ends
 * it marks that consumable used this turn and spends one use, reporting no weapon resource.
 */
using BeastBreaker.Battle.Consumables;
using Galnefen;

namespace BeastBreaker.Player.Abilities
{
    public class LegacyConsumableAbility : LegacyPlayerAbility
    {
        LegacyConsumable consumable;

        // Methods
        void Awake()
        {
            consumable = GetComponentInParent<LegacyConsumable>();
        }

        public override int GetWeaponResourceCount()
        {
            return 0;
        }

        protected override void OnAvatarAbilityEnd(LegacyPlayerAbility ability)
        {
            base.OnAvatarAbilityEnd(ability);
            consumable.usedThisTurn = true;
            AsyncUtils.FireAndForget(() => consumable.uses.Lose(1));
        }
    }
}
