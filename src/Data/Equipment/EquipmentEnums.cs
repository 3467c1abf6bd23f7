namespace BeastBreaker.Data.Equipment
{
    public enum EquipmentSize
    {
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// The value is the slot: Bow and String sit on the bow (0-1), arrows fill the quiver from 2.
    /// </summary>
    public enum BowComponentType
    {
        Bow,
        String,
        Arrow
    }

    /// <summary>
    /// The value is the first slot; knives fill the slots from it on.
    /// </summary>
    public enum DaggerComponentType
    {
        Knife
    }

    /// <summary>
    /// The value is the slot: Face and Spike sit on the head (0-1), Shaft and Grip on the haft (2-3).
    /// </summary>
    public enum HammerComponentType
    {
        Face,
        Spike,
        Shaft,
        Grip
    }

    /// <summary>
    /// The value is the slot: Blade and Hilt sit on the sword (0-1), Plate and Boss on the shield (2-3).
    /// </summary>
    public enum SwordComponentType
    {
        Blade,
        Hilt,
        Plate,
        Boss
    }
}
