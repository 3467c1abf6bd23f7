namespace BeastBreaker.Data
{
    /// <summary>
    /// Effect names of a dialogue line's Effect column, parsed case-insensitively by
    /// DialogueEffectConvertor.
    /// </summary>
    public enum DialogueEffectType
    {
        PlayMusic,
        StopMusic,
        NoMusic,
        PlaySound,
        Screenshake,
        ScreenshakeSmall,
        ScreenshakeLong,
        ShowOverlay,
        ClearOverlay
    }

    /// <summary>
    /// The Action column of a dialogue line; a line without one speaks.
    /// </summary>
    public enum DialogueLineType
    {
        SpeakLine,
        ChangeExpression,
        JoinConversation,
        LeaveConversation
    }

    /// <summary>
    /// The Status column of a dialogue line; only None counts as a finished line.
    /// </summary>
    public enum DialogueStatus
    {
        None,
        Temporary
    }
}
