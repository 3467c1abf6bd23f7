namespace BeastBreaker
{
    /// <summary>
    /// The alignment of each entity in the game world.
    /// </summary>
    public enum EntityTeam
    {
        /// <summary>
        /// NONE is the zero value, so a freshly created entity belongs to no team until one is
        /// assigned.
        /// </summary>
        NONE,
        PLAYERS,
        BEAST_1,
        BEAST_2,
        BEAST_3,
    }
}
