/*
 * Bow rules built on ammo. Equipping shows the ammo display and adds base charge per turn, and
 * while the bow is equipped every change in ammo moves charge per turn by chargePerAmmo per unit,
 * so chargePerTurn includes what the ammo is worth. ResolveTurn grants the part of charge that
 * does not come from ammo at once, then spends ammo one unit at a time, turning each unit into
 * charge with shortening delays.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.UI;
using UnityAsync;
using Galnefen;


namespace BeastBreaker.Player.Weapons
{
  public class BowViewController : WeaponViewController
  {
    public int baseChargePerTurn = 10;
    public int chargePerAmmo = 10;
    
    public ResourceView ammoDisplay;

    public float delayBetweenBonusAmmoAnimation = 0.2f;
    public float bonusAmmoAnimationDelayModifier = 0.75f;

    public ShowTooltipWhenSelected chargePopup;
    
    public TooltipData chargeTooltip;
    public CanvasPopper chargePopper;
    public CanvasPopper ammoPopper;

    #region EVENTS

    private void OnEnable()
    {
      onEquip += OnEquip;
      onUnequip += OnUnequip;
    }

    private void OnDisable()
    {
      onEquip -= OnEquip;
      onUnequip -= OnUnequip;
    }

    #endregion
    
    #region MECHANICS

    public override async Task EquipTo(Avatar avatar)
    {
      ammoDisplay.gameObject.SetActive(true);
      ammoDisplay.SetResource(avatar.ammo);
      await avatar.chargePerTurn.Gain(baseChargePerTurn);
      
      chargePopup.defaultTooltip = chargeTooltip;
      
      await base.EquipTo(avatar);
    }

    /// <summary>
    /// Example: chargePerTurn 50, 3 ammo and chargePerAmmo 10 give 20 charge at once, then three
    /// gains of 10 with delays of 0.2, 0.15 and 0.1125 s after the first 0.2 s pause. Each lost
    /// ammo also lowers chargePerTurn by 10 through OnChangeAmmo.
    /// </summary>
    public override async Task ResolveTurn()
    {
      int chargeFromAmmo = chargePerAmmo * avatar.ammo;
      int leftoverCharge = avatar.chargePerTurn - chargeFromAmmo;
      await avatar.charge.Gain(leftoverCharge);

      if (avatar.ammo.amount > 0)
      {
        await Await.Seconds(delayBetweenBonusAmmoAnimation);
      }

      float animDelayTime = delayBetweenBonusAmmoAnimation;
        
      while (avatar.ammo.amount > 0)
      {
        await avatar.ammo.Lose(1);
        await avatar.charge.Gain(chargePerAmmo);
        chargePopper.Pop();
        ammoPopper.Pop();
          
        await Await.Seconds(animDelayTime);

        animDelayTime *= bonusAmmoAnimationDelayModifier;
      }
      
      await base.ResolveTurn();
    }
    
    protected override bool CanAffordAbility(Ability ability)
    {
      // The ammo check applies only to abilities that use ammo; every other cost is left to the
      // base check.
      return (!ability.usesAmmo || ability.ammoCost <= avatar.ammo) && base.CanAffordAbility(ability);
    }

    protected override void PayForAbility(Ability ability)
    {
      Resource ammoCost = ability.ammoCost;
      
      if (ammoCost > 0)
      {
        // The ammo loss is started without awaiting it, and the base class then pays the remaining
        // costs.
        AsyncUtils.FireAndForget(() =>
        {
          return avatar.ammo.Lose(ammoCost);
        });
      }
      
      base.PayForAbility(ability);
    }

    #endregion

    #region HELPERS

    private void OnEquip(Avatar avatar)
    {
      avatar.ammo.onChangeAmount += OnChangeAmmo;
    }
    
    private void OnUnequip(Avatar avatar)
    {
      avatar.ammo.onChangeAmount -= OnChangeAmmo;
    }

    private void OnChangeAmmo(ResourceChangeRecord record)
    {
      // The sign of the change picks gain or loss; a change of zero does nothing.
      int changeAmnt = record.changeAmount * chargePerAmmo;

      if (changeAmnt > 0)
      {
        AsyncUtils.FireAndForget(() => avatar.chargePerTurn.Gain(changeAmnt, false));
        return;
      }
      
      if (changeAmnt < 0)
      {
        AsyncUtils.FireAndForget(() => avatar.chargePerTurn.Lose(-changeAmnt));
      }
    }

    #endregion
  }
}
