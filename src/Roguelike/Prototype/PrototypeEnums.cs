namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// What a map cell offers; None is the value of no activity.
    /// </summary>
    public enum ActivityType
    {
        None,
        Spawn,
        Exit,
        Battle,
        BossBattle,
        Rest,
        Shop,
        Smith,
        Ability,
        FirstAbility,
        RareAbility,
        Enhancement,
        MinorRelic,
        MajorRelic,
        Rubble,
        Wall,
        Sand
    }

    /// <summary>
    /// How the inventory menu opens: normally, only to look, or to take in new parts.
    /// </summary>
    public enum InventoryBehavior
    {
        Default,
        ViewOnly,
        AddParts
    }

    /// <summary>
    /// A Dynamic ObjectPool (the default) grows as needed; a Fixed one never holds more objects
    /// than its capacity.
    /// </summary>
    public enum ObjectPoolType
    {
        Dynamic,
        Fixed
    }

    // The slots of each weapon start at 1: WeaponPart.slotIndex is the slot's value minus one.

    public enum SwordPartSlot
    {
        Hilt = 1
    }

    public enum HammerPartSlot
    {
        Shaft = 1
    }

    public enum BowPartSlot
    {
        Haft = 1
    }

    public enum DaggerPartSlot
    {
        Dagger = 1
    }
}
