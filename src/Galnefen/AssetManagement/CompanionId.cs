namespace Galnefen.AssetManagement
{
    /// <summary>
    /// Identifies a companion across its assets (data, dialogue access points).
    /// </summary>
    public enum CompanionId
    {
        None,
        Alchemilla,
        Bowscout,
        Cinnabar,
        Echo,
        Mallow,
        Nettle,
        Noble,
        Poppy,
        Tempest,
        Umbra
    }
}
