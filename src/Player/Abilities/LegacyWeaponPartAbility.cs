/*
 * Abstract legacy ability bases, the generic one tied to a WeaponPart type; neither adds members.
 */
namespace BeastBreaker.Player.Abilities
{
    public abstract class LegacyWeaponPartAbility : LegacyPlayerAbility
    {
        
    }
    
    public abstract class LegacyWeaponPartAbility<TWeaponPart> : LegacyWeaponPartAbility where TWeaponPart : Roguelike.Prototype.WeaponPart
    {

    }
}
