namespace BeastBreaker.Dialogue
{
    /// <summary>
    /// The backdrop of a conversation; None keeps the scene behind the overlay.
    /// </summary>
    public enum DialogueBackground
    {
        None,
        Outside,
        Cellar,
        Hearth,
        Workshop,
        Kitchen,
        Forest,
        Swamp,
        Beach,
        Desert,
        Mountains,
        Castle
    }

    /// <summary>
    /// Where an actor stands. Left and Right are the on-screen places and follow each other, so
    /// the view can walk from Left to Right; Auto lets the view choose, None means no preference.
    /// </summary>
    public enum DialogueSideOfScreen
    {
        None,
        Auto,
        Left,
        Right
    }

    /// <summary>
    /// Overlay images of the ShowOverlay effect, named by the effect's parameter; the value's name
    /// is the expression shown on the overlay sprite collection.
    /// </summary>
    public enum DialogueOverlayId
    {
    }

    /// <summary>
    /// One-shot sounds of the PlaySound effect, named by the effect's parameter.
    /// </summary>
    public enum DialogueSoundId
    {
        BeastRoar,
        BeastStomp,
        Anvil,
        AlchemillaRecording,
        Cannon,
        Collapse,
        BushRustle,
        Earthquake,
        CharacterSplash
    }
}
