namespace BeastBreaker
{
    /// <summary>
    /// Where a drag target sits in the inventory and weapon selection menus.
    /// </summary>
    public enum DragTargetType
    {
        NewAbility,
        Loadout,
        Sideboard
    }
}
