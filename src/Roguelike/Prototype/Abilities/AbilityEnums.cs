namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    /// <summary>
    /// Which of its weapon part's three abilities an ability is.
    /// </summary>
    public enum WeaponPartAbilityVariant
    {
        Base,
        Upgraded,
        Broken
    }

    /// <summary>
    /// How an ability variable's current value compares with its base value for the player.
    /// </summary>
    public enum RelativeValue
    {
        Neutral,
        Better,
        Worse
    }
}
