/*
 * Names the music tracks, music parameters, ambience tracks and ambience parameters that the sound
 * code picks by value.
 */
namespace BeastBreaker.Data
{
    /// <summary>
    /// Music events of SoundController; None means no track.
    /// </summary>
    public enum MusicTrack
    {
        /// <summary>
        /// Values are numbered implicitly in order, so inserting or reordering one renumbers every
        /// later track.
        /// </summary>
        None,
        Forest,
        HomeBase,
        Beach,
        Castle,
        Desert,
        Swamp,
        Mountain,
        FinalBoss,
        MainTheme,
        LevelBoss,
        OutsideBase,
        /// <summary>
        /// Eight Win tracks, then eight Lose tracks, follow in the same place order.
        /// </summary>
        BeachWin,
        CaveWin,
        DesertWin,
        ForestWin,
        MountainWin,
        SwampWin,
        CastleWin,
        LevelBossWin,
        BeachLose,
        CaveLose,
        DesertLose,
        ForestLose,
        MountainLose,
        SwampLose,
        CastleLose,
        LevelBossLose,
        Bittersweet,
        Cheerful,
        Determined,
        Foreboding,
        Grumpy,
        Heartbroken,
        Lighthearted,
        Serious,
        Angry,
        Angrier,
        Peaceful,
        Magical,
        Credits,
        /// <summary>
        /// The three Roguelike_ tracks come last, numbered 41 to 43.
        /// </summary>
        Roguelike_Map,
        Roguelike_Battle,
        Roguelike_Title
    }

    /// <summary>
    /// FMOD parameters of the music events, named by SoundController's parameter table.
    /// </summary>
    public enum MusicParameter
    {
        /// <summary>
        /// Four battle values, one per element, come before four home values, one per room.
        /// </summary>
        BattleArcane,
        BattleShard,
        BattleForge,
        BattleGrowth,
        HomeCellar,
        HomeWorkshop,
        HomeHearth,
        HomeKitchen
    }

    /// <summary>
    /// There is no None value here: Forest is 0, so a default field selects it.
    /// </summary>
    public enum AmbienceTrack
    {
        Forest,
        Beach,
        Castle,
        Desert,
        Mountain,
        Swamp
    }

    public enum AmbienceParameter
    {
        TowerClimb,
        Settlement
    }
}
