namespace BeastBreaker.Resources
{
    /// <summary>
    /// What a change of a Resource's max does to its amount.
    /// </summary>
    public enum ResourceMaxBehaviour
    {
        NoChange,
        FillToMax,
        GainDifference
    }
}
