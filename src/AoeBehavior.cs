/*
 * Lists AoeBehavior choices; None is member zero, hence the default value.
 */
namespace BeastBreaker
{
    public enum AoeBehavior
    {
        None,
        FirstBounce,
        EveryBounce,
        StepInterval,
        Constant,
        EndOfMove,
        StartOfMove,
    }
}
