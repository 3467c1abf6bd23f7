namespace BeastBreaker.Roguelike.Narrative
{
    /// <summary>
    /// The moments of a run at which a NarrativeBucket can play.
    /// </summary>
    public enum NarrativeTrigger
    {
        Activity,
        UnlockMindmapNode,
        BeastStart,
        BeastEnd,
        OpenMindMap,
        StartRun,
        WinRun,
        LoseRun,
        StartTier
    }

    /// <summary>
    /// What a bucket plays once each of its entries has played.
    /// </summary>
    public enum RepeatBehavior
    {
        DontRepeat,
        RepeatLast,
        RepeatAll,
        RepeatRandom
    }

    /// <summary>
    /// Whether an activity's dialogue plays before or after the activity.
    /// </summary>
    public enum TriggerMoment
    {
        Before,
        After
    }
}
