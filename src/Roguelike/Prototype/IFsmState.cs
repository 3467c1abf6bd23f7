namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// A state of Fsm: given the machine's context when queued, entered when it reaches the top
    /// of the stack, ticked on each Update while on top, exited when covered or removed, and
    /// cleaned up when removed.
    /// </summary>
    public interface IFsmState<TContext>
    {
        TContext context { get; set; }

        void Enter();

        void Exit();

        void Tick();

        void Cleanup();
    }
}
