namespace BeastBreaker.Data
{
    public enum BeastClass
    {
        Normal,
        Elite,
        Boss
    }

    /// <summary>
    /// Beast.Setup gives every value but None a buildup, so each value here is a condition.
    /// </summary>
    public enum BeastConditionType
    {
        None,
        Anger,
        Scar,
        Slow,
        Stun,
        Weaken
    }

    /// <summary>
    /// The element of a BeastElement asset. PlayImpactSoundEffect maps it to
    /// WeaponSoundSettings.BeastElement, which lists the same elements for the sound table.
    /// </summary>
    public enum BeastElementType
    {
        Shard,
        Growth,
        Forge,
        Arcane
    }

    /// <summary>
    /// None is 0: the mote lookups treat a biome of value 0 as unset.
    /// </summary>
    public enum Biome
    {
        None
    }

    public enum Mote
    {
        Blossom,
        Placid,
        Howl
    }

    public enum HomeBaseRoom
    {
        Cellar,
        Hearth,
        Workshop,
        Kitchen
    }

    public enum StatId
    {
        TurnsPlayed,
        UnderPar,
        CoresDestroyed,
        ConditionsTriggered,
        PickupsCollected,
        BeastTraitsDiscovered,
        CrystalsLeft,
        TerrainDamageReceived
    }

    /// <summary>
    /// None is 0, the value of a quest that unlocks no weapon.
    /// </summary>
    public enum WeaponType
    {
        None,
        Sword,
        Bow,
        Hammer,
        Dagger,
        Spellbook
    }

    public enum WeaponRarity
    {
        Common,
        Rare
    }

    /// <summary>
    /// What an ability moves: nothing, itself, the player's avatar or a projectile.
    /// </summary>
    public enum AbilityMovementType
    {
        None,
        Self,
        Player,
        Projectile
    }

    public enum ProjectileAngleShape
    {
        Cone,
        Circle
    }

    public enum ProjectileRepeatMode
    {
        None,
        Fixed,
        Variable,
        Charge,
        Actions,
        WeaponResource
    }
}
