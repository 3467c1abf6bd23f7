namespace BeastBreaker
{
    /// <summary>
    /// What the attack does to each object that the hit tracker hits.
    /// </summary>
    public enum AttackTarget
    {
        /// <summary>
        /// None is 0, so an unset field means the attack affects nothing.
        /// </summary>
        None,
        Default,
        BeastCore,
        BeastScale,
        BeastBreakable,
        Avatar,
    }
}
