/*
 * A state whose Enter, Exit and Tick only invoke callbacks set through the chainable OnEnter,
 * OnExit and OnUpdate methods. Each setter replaces any earlier callback instead of adding to it,
 * and a callback that was never set is skipped.
 */
namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// FSM State with C#-style events.
    /// </summary>
    public class FsmGenericState<TContext> : IFsmState<TContext>
    {
        public delegate void Callback(FsmGenericState<TContext> state);

        Callback onEnter;
        Callback onExit;
        Callback onUpdate;

        public FsmGenericState<TContext> OnEnter(Callback callback)
        {
            onEnter = callback;

            return this;
        }

        public FsmGenericState<TContext> OnExit(Callback callback)
        {
            onExit = callback;

            return this;
        }

        public FsmGenericState<TContext> OnUpdate(Callback callback)
        {
            onUpdate = callback;

            return this;
        }

        /// <summary>
        /// Fsm assigns this in GoTo and Push before the state is entered.
        /// </summary>
        public TContext context { get; set; }

        public void Enter()
        {
            onEnter?.Invoke(this);
        }

        public void Exit()
        {
            onExit?.Invoke(this);
        }

        public void Tick()
        {
            onUpdate?.Invoke(this);
        }

        /// <summary>
        /// Nothing to release, since the state holds only its delegates and its context.
        /// </summary>
        public void Cleanup()
        { }
    }
}
