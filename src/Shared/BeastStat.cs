namespace BeastBreaker.Shared
{
    /// <summary>
    /// A stat of the beast that effects and modifiers can read.
    /// </summary>
    public enum BeastStat
    {
        Strength,
        Defense,
        Aggro
    }
}
