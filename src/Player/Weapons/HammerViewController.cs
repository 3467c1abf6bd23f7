/*
 * Hammer rules built on actions. Equipping shows the actions display, each turn refills actions to
 * their maximum and grants charge per turn, EndTurn drains every action, and any ability needs at
 * least one action left. Non-consumable abilities cost one action plus one inertia from each other
 * ability that uses inertia, and an ability that ends gains one inertia back.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen;


namespace BeastBreaker.Player.Weapons
{
  public class HammerViewController : WeaponViewController
  {
    public ResourceView actionsDisplay;

    public override async Task EquipTo(Avatar avatar)
    {
      actionsDisplay.gameObject.SetActive(true);
      actionsDisplay.SetResource(avatar.actions);
      
      await base.EquipTo(avatar);
    }
    
    public override async Task ResolveTurn()
    {
      await avatar.actions.Gain(avatar.actions.max, false);
      
      await avatar.charge.Gain((int) avatar.chargePerTurn);
      
      await base.ResolveTurn();
    }

    protected override bool CanAffordAbility(Ability ability)
    {
      return (int) avatar.actions > 0 && base.CanAffordAbility(ability);
    }

    protected override void PayForAbility(Ability ability)
    {
      // Consumable abilities skip both the action cost and the inertia drain.
      if (!(ability is ConsumableAbility))
      {
        AsyncUtils.FireAndForget(() =>
        {
          return avatar.actions.Lose(1);
        });

        foreach (Ability playerAbility in playerAbilities)
        {
          // The currently selected ability is exempt, so only the abilities not being used lose
          // inertia.
          if (playerAbility != selectedAbility && playerAbility.usesInertia)
          {
            AsyncUtils.FireAndForget(() =>
            {
              return playerAbility.inertia.Lose(1);
            });
          }
        }
      }
      
      base.PayForAbility(ability);
    }

    protected override void OnAbilityEnd(Ability ability)
    {
      if (ability != null && ability.usesInertia)
      {
        AsyncUtils.FireAndForget(() =>
        {
          return ability.inertia.Gain(1, false);
        });
      }
      
      base.OnAbilityEnd(ability);
    }

    public override async Task EndTurn()
    {
      await avatar.actions.LoseAll();
      
      await base.EndTurn();
    }
  }
}
