/*
 * Dagger rules: equipping adds a fixed charge per turn, and each turn grants that full amount as
 * charge. Abilities that use knives are blocked when their knife count is zero.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.UI;
using Galnefen;
using BeastBreaker.Data;


namespace BeastBreaker.Player.Weapons
{
  public class DaggerViewController : WeaponViewController
  {
    public int chargePerTurn = 20;

    public ShowTooltipWhenSelected chargePopup;
    
    public TooltipData chargeTooltip;

    #region MECHANICS
    
    public override async Task EquipTo(Avatar avatar)
    {
      await avatar.chargePerTurn.Gain(chargePerTurn);
      
      chargePopup.defaultTooltip = chargeTooltip;
      
      await base.EquipTo(avatar);
    }

    public override async Task ResolveTurn()
    {
      await avatar.charge.Gain((int) avatar.chargePerTurn);

      await base.ResolveTurn();
    }

    protected override bool CanAffordAbility(Ability ability)
    {
      if (ability.usesKnives && ability.knives.amount == 0)
      {
        return false;
      }
      
      return base.CanAffordAbility(ability);
    }

    protected override void PayForAbility(Ability ability)
    {
      if (ability.usesKnives)
      {
        AsyncUtils.FireAndForget(() =>
        {
          // With usesAllKnivesAtOnce and five knives this loses all five; otherwise each use
          // spends one knife.
          return ability.knives.Lose(ability.usesAllKnivesAtOnce ? ability.knives.amount : 1);
        });
      }
      
      base.PayForAbility(ability);
    }

    #endregion
  }
}
