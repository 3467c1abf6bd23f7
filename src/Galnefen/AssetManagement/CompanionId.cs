namespace Galnefen.AssetManagement
{
    /// <summary>
    /// Identifies a companion across its assets (data, dialogue access points). None is 0, the
    /// id of companion data that names no companion.
    /// </summary>
    public enum CompanionId
    {
        None,
        Bowscout,
        Cinnabar
    }
}
