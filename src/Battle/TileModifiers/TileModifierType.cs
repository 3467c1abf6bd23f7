namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Names a tile modifier for ability conditions; each value stands for one TileModifier class.
    /// </summary>
    public enum TileModifierType
    {
        BonusAction,
        BonusAmmo,
        BonusCharge,
        Cracked,
        Decay,
        Explosive,
        Fragile,
        Stunted,
        Unstable,
        WeakPoint
    }
}
