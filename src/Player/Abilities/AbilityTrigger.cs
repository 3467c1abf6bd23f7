namespace BeastBreaker
{
    /// <summary>
    /// The moment an ability tooltip line describes; None lines read as plain description.
    /// </summary>
    public enum AbilityTrigger
    {
        None
    }
}
