using System.Collections.Generic;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Stack-based state machine; state changes take effect on the next Update.
    /// </summary>
    public class Fsm<TContext>
    {
        readonly Stack<IFsmState<TContext>> states;
        readonly TContext context;

        /// <summary>
        /// Holds the next state, applied on next tick.
        /// </summary>
        IFsmState<TContext> newState;

        public Fsm(TContext context)
        {
            this.context = context;

            states = new Stack<IFsmState<TContext>>();
        }

        public void Update()
        {
            // Entering the queued state here means state changes made during a Tick wait a frame.
            if (newState != null)
            {
                var state = newState;
                newState = null;

                states.Push(state);
                state.Enter();
            }

            if (states.Count > 0)
                states.Peek().Tick();
        }

        /// <summary>
        /// Exits and cleans up every stacked state, then queues the new one.
        /// </summary>
        public IFsmState<TContext> GoTo(IFsmState<TContext> state)
        {
            // Reset stack
            while (states.Count > 0)
            {
                var curState = states.Pop();
                curState.Exit();
                curState.Cleanup();
            }

            newState = state;
            newState.context = context;

            return state;
        }

        /// <summary>
        /// The top state is exited but kept on the stack, under the queued state.
        /// </summary>
        public IFsmState<TContext> Push(IFsmState<TContext> state)
        {
            if (states.TryPeek(out var topState))
            {
                topState.Exit();
            }

            newState = state;
            newState.context = context;

            return state;
        }

        public IFsmState<TContext> Pop()
        {
            if (states.TryPop(out var oldState))
            {
                oldState.Exit();
                oldState.Cleanup();
            }

            // The revealed state is taken off and queued, so on the next Update it is pushed back
            // and entered again, appearing once on the stack.
            if (states.TryPop(out var newState))
            {
                this.newState = newState;
            }

            return oldState;
        }
    }
}
