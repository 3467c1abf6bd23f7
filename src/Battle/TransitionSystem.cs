namespace BeastBreaker.Battle
{
    /// <summary>
    /// Named by BattleActivityState's using alias; nothing calls it.
    /// </summary>
    public static class TransitionSystem
    {
    }
}
