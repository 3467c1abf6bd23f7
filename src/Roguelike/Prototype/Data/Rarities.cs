/*
 * Declares the rarity tiers that relics and nettle cards can have.
 */
namespace BeastBreaker.Roguelike.Prototype.Data
{
    public enum RelicRarity
    {
        Minor,
        Major
    }

    public enum NettleCardRarity
    {
        Common
    }
}
