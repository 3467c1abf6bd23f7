namespace BeastBreaker.Beasts.Tiles
{
    /// <summary>
    /// The kind of a beast tile, which decides its part, look and sounds.
    /// </summary>
    public enum TileType
    {
        Basic,
        Normal,
        Core,
        Scale,
        Barrier,
        Breakable,
        Thorn
    }

    /// <summary>
    /// What sets off a TriggerTile.
    /// </summary>
    public enum TriggerCondition
    {
        OnDeath,
        OnDamage,
        OnDamageDirectly,
        OnImpact,
        OnAttack
    }

    /// <summary>
    /// What a TriggerTile does when set off.
    /// </summary>
    public enum TriggerEventType
    {
        CustomCallback
    }
}
