namespace BeastBreaker
{
    /// <summary>
    /// Damage Dealers should implement this
    /// </summary>
    public interface IDamageDealer
    {
        /// <summary>
        /// Display or lookup name for whatever dealt the damage.
        /// </summary>
        string damageDealerName { get; }
    }
}
